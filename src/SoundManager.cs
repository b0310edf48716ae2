	/*
	 * Plays one music track at a time on an AudioSource it adds to its GameObject, and keeps sound
	 * and music volumes saved in PlayerPrefs. Awake sets the static instance and restores both
	 * volumes; sound volume drives the global listener, while music volume sets only this source.
	 */
	using UnityEngine;

	[AddComponentMenu("Scripts/Controls/SoundManager")]
	/// <summary>
	/// Sound handler manager
	/// </summary>
	public class SoundManager : MonoBehaviour
	{		
	    public static SoundManager instance;
	    private string m_CurrClip = string.Empty;

	    private float m_SoundVol = 1f;
	    private float m_MusicVol = 1f;
	    private void Awake()
	    {
	        instance = this;

	        gameObject.AddComponent(typeof(AudioSource));
	        audio.playOnAwake = false;
	        // Makes the music source ignore the listener volume that SoundVol sets, so the two
	        // levels stay separate.
	        audio.ignoreListenerVolume = true;

	        MusicVol = PlayerPrefs.GetFloat("m_MusicVol", 1f);        
	        SoundVol = PlayerPrefs.GetFloat("m_SoundVol", 1f);
	    }
			
	    public float SoundVol
	    {
	        get 
	        { 
	            return m_SoundVol;
	        }
	        set 
	        {
	            m_SoundVol = value;
	            AudioListener.volume = m_SoundVol;
	            PlayerPrefs.SetFloat("m_SoundVol", m_SoundVol);
	        }
	    }

	    public float MusicVol
	    {
	        get
	        {
	            return m_MusicVol;
	        }
	        set 
	        {
	            m_MusicVol = value;
	            audio.volume = m_MusicVol;
	            PlayerPrefs.SetFloat("m_MusicVol", m_MusicVol);
	        }
	    }

	    public void StopAllMusic()
	    {
			m_CurrClip = string.Empty;
	        audio.clip = null;
	        audio.Stop();
	    }

	    public AudioClip PlayMusic(string _musName, bool _loop)
	    {
	        // A request for the current name returns the playing clip without reloading or
	        // restarting, even if _loop differs.
	        if (m_CurrClip != _musName)
			{
				AudioClip da = (AudioClip)Resources.Load(_musName);
				if (da != null)
				{
					m_CurrClip = _musName;
			        audio.Stop();
			        audio.clip = da;
			        audio.loop = _loop;
			        audio.Play();
					return da;
				}
				else
				{
					Debug.LogError("Cant find music resource: " + _musName);
					// Clearing the name lets a later call retry any resource.
					m_CurrClip = string.Empty;
					audio.clip = null;
					audio.Stop();
					return null;
				}
			}
			return audio.clip;
	    }		
	}
