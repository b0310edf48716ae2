using UnityEngine;

/// <summary>
/// The MenuLoading scene: shows the chosen level's image, loads the level and stays through the
/// load until the level's Scene removes it.
/// </summary>
[AddComponentMenu("Menu/MenuLoading")]
public class MenuLoading : MonoBehaviour
{
	private static MenuLoading m_Instance;

	private Texture m_Image;

	private void Awake()
	{
		m_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		m_Image = LevelConfig.GetImage(GameConfig.BattleConfig.Level);
		LevelConfig.Load(GameConfig.BattleConfig.Level);
	}

	private void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(0))
			return;

		// GetImage gives null for a level index out of range.
		if (m_Image != null)
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Image, ScaleMode.ScaleAndCrop, false);
	}

	/// <summary>
	/// Called by Scene.Start once the level is up; nothing happens when no loading screen is
	/// shown.
	/// </summary>
	public static void Remove()
	{
		if (m_Instance != null)
		{
			Destroy(m_Instance.gameObject);
		}
		m_Instance = null;
	}
}
