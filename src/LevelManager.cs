/*
 * Per-level setup component: on wake it frees unused assets, resets the static pools, event
 * handlers, command buffer, item and serial tables and mobiles, then loads BaseLevel additively.
 * While enabled it plays one randomly chosen track from m_Music, and it stops all music when
 * disabled.
 */
using UnityEngine;
using Item;

[AddComponentMenu("Scripts/Managers/LevelManager")]
public class LevelManager : MonoBehaviour {
	public string[] m_Music;

	private void Awake() {
		Resources.UnloadUnusedAssets();
		
		ActionsPool.Reset();
		CameraPool.Reset();
		EventSink.Reset();
		Command.Buffer.Reset();
		Item.Item.Reset();
        Shared.Scripts.Common.Serial.Reset();
		Mobile.Reset();

		Application.LoadLevelAdditive("BaseLevel");
	}
	private void OnEnable() {
		if (SoundManager.instance != null && m_Music != null && m_Music.Length > 0) {
            SoundManager.instance.PlayMusic(m_Music[Random.Range(0, m_Music.Length)], true);
		}
	}
	private void OnDisable() {
		if (SoundManager.instance != null) {
            SoundManager.instance.StopAllMusic();
		}
		Resources.UnloadUnusedAssets();
	}
}
