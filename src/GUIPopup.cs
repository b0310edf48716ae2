/*
 * Shows one text popup at a time that slides in from the bottom-right corner, holds, then slides
 * out. It keeps a single shared instance and a one-message queue. Elapsed real time since
 * m_BornTime drives a position factor from 0 to 1 and back, and the window's horizontal offset is
 * scaled by it. A message set while another is showing cuts the current one short. Once the
 * position goes negative, the queued text restarts the cycle or the object destroys itself.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/GUIPopup")]
public class GUIPopup : MonoBehaviour
{
	private static GUIPopup m_Instance;

	private float	m_FadeTime = 0.5f;
	private float	m_ShowTime = 3f;

	private Rect	m_Rect;
	private int		m_UniqueId;
	private float	m_BornTime;

	private string	m_CurrText = string.Empty;
	private string	m_NextText = string.Empty;

	static public GUIPopup Instantiate(string _Message)
	{
		// Reuses the live popup if there is one, so new messages are fed through the Text setter.
		if(m_Instance == null)
		{
		    m_Instance = Utility.CreateObject<GUIPopup>(GUIManager.instance.transform, "Popup");
		}
		
		m_Instance.Text = _Message;
		
		return m_Instance;
	}

	public string Text
	{
		set
		{
			// Timings below use the default 0.5 s fade and 3 s show.
			if(m_CurrText != string.Empty)
			{
				float   currTime = Time.realtimeSinceStartup - m_BornTime;
 
				if(currTime <= m_FadeTime)
				{
					// Mid slide-in, this jumps to the mirrored point of the slide-out so the
					// position does not snap. At 0.2 s elapsed, elapsed becomes 4-0.2 = 3.8, where
					// PopupPos gives 0.4, the same as at 0.2.
					m_BornTime = Time.realtimeSinceStartup - m_ShowTime - m_FadeTime - (m_FadeTime - currTime);
				}
				else if(currTime <= m_FadeTime + m_ShowTime)
				{
					// While holding, this jumps straight to the start of the slide-out. If the
					// popup is already sliding out, the timing is left alone.
					m_BornTime = Time.realtimeSinceStartup - m_ShowTime - m_FadeTime;
				}
				
				// Only one message is queued; a newer one overwrites it.
				m_NextText = value;
			}
			else
			{
				m_CurrText = value;
			}
		}
	}

	void Start()
	{
		m_UniqueId = GUIManager.instance.UniqueId;
		m_BornTime = Time.realtimeSinceStartup;
	}
	
	void OnGUI()
	{
		if(!GUIManager.instance.PrepareGUI(0))
			return;
		
		GUIWrapper.setupScreenMatrix();

		// Each frame computes where the popup sits in its slide-in, hold and slide-out cycle.
		float PopupPos = this.PopupPos;
		if(PopupPos >= 0.0f)
		{
			GUIStyle popupStyle = GUI.skin.GetStyle("popup_window");

			Texture2D texture = popupStyle.normal.background;

			// The window is half the background texture's size, and its left edge moves in from
			// the right screen edge by width times PopupPos.
			m_Rect = GUI.Window(m_UniqueId, new Rect(GUIWrapper.screenWidth - (texture.width / 2) * PopupPos,
										GUIWrapper.screenHeight - (texture.height / 2), texture.width / 2, texture.height / 2),
					OnGUI_Popup, GUIContent.none, popupStyle);
        }
        else
        {
            if (m_NextText != string.Empty)
            {
                // Restarts the cycle for the queued message.
                m_BornTime = Time.realtimeSinceStartup;
                m_CurrText = m_NextText;
                m_NextText = string.Empty;
            }
            else
            {
                // Clearing the static handle lets the next Instantiate create a fresh popup.
                m_Instance = null;
                Destroy(gameObject);
            }
        }
        
		GUIWrapper.resetScreenMatrix();
	}

	void OnGUI_Popup(int _WindowID)
	{
		GUIStyle messageStyle = GUI.skin.GetStyle("popup_message");

		// Text is inset 31 units horizontally on each side and sits 17 units from the top.
		GUIUtils.DrawOutline(new Rect(31, 17, m_Rect.width - 62, m_Rect.height - 31), m_CurrText, messageStyle,
                             Utility.CreateColor(39, 105, 29), Utility.CreateColor(245, 250, 47), 2);
	}

	float	PopupPos
	{
		get
		{
			// Ramps from 0 to 1 over the fade, then holds 1. After fade+show it falls by 1 per
			// fade length, so with the defaults it reaches 0 at 4 s and is negative after that.
			float currTime = Time.realtimeSinceStartup - m_BornTime;
			if(currTime <= m_FadeTime)
			{
				return Mathf.Clamp01(currTime / m_FadeTime);
			}
			else if(currTime >= m_FadeTime + m_ShowTime)
			{
				return Mathf.Min(1f, (2f * m_FadeTime + m_ShowTime - currTime) / m_FadeTime);
			}
			else
				return 1f;
		}
	}
}
