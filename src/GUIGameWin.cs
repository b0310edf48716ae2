/*
 * Shows the victory screen as a full-screen modal window with three states set up in a StatesPool.
 * BannerMove slides the "you_won" banner in from the right at full screen height while fading it
 * in. BannerShow morphs it from that right-aligned size to full width, centred vertically. Label
 * holds the banner under a pulsing "Tap to continue" caption, and a tap anywhere loads the main
 * menu. Each state change replaces the Smoother so every animation starts afresh, and only the two
 * banner states tick it.
 */
using UnityEngine;


[AddComponentMenu("GUI/Scripts/GUIGameWin")]
public class GUIGameWin : GUIWindow
{
	public enum State
	{
		BannerMove,
		BannerShow,
		Label
	}

	private StatesPool<State> m_pool = new StatesPool<State>();

	private float m_beginTime;

	Smoother m_smoother = new Smoother();

	public static GUIWindow Instantiate()
	{
		return Utility.CreateObject<GUIGameWin>(null, "GameOver");
	}

	private void Start()
	{
		// The window is pushed in Start and popped in OnDestroy, so it stays registered as a modal
		// for its whole lifetime.
		GUIManager.instance.PushModal(GetInstanceID());

		m_pool.updateDelegate = new StatesPool<State>.UpdateState(UpdateState);
		m_pool.changeDelegate = new StatesPool<State>.ChangeState(ChangeState);

		m_pool.set(State.BannerMove, 0);
		m_pool.add(State.BannerShow, 2);
		m_pool.add(State.Label, 1);
	}

	private void OnDestroy()
	{
		GUIManager.instance.PopModal(GetInstanceID());
	}

	private void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(GetInstanceID()))
			return;
		
		// Unlike the defeat screen, the scale comes straight from GUIWrapper.scaleFactor.
		GUIWrapper.setupScreenMatrix(GUIWrapper.scaleFactor);
		GUI.Window(GetInstanceID(), new Rect(0, 0, GUIWrapper.screenWidth, GUIWrapper.screenHeight), OnWindow, GUIContent.none, GUIStyle.none);
		GUIWrapper.resetScreenMatrix();
	}

	void OnWindow(int _ID)
	{
		switch (m_pool.state)
		{
		case State.BannerMove:
			{
				// draw smoothly banner from right to left
				GUIStyle styleBanner = GUI.skin.GetStyle("you_won");
				Texture textureBanner = styleBanner.normal.background;

				float height = GUIWrapper.screenHeight;
				// Width derived from full screen height keeps the texture's aspect ratio. For
				// example, a 1024x256 texture on a 600-high screen is 2400 wide.
				float width = height * textureBanner.width / textureBanner.height;

				// Alpha is the smoother's value between 0 and 2, clamped into 0..1. The x position
				// is the right screen edge minus the smoother's value between 0 and width, so at
				// width the banner's right edge meets the screen's.
				GUI.color = new Color(1f, 1f, 1f, Mathf.Clamp01(m_smoother.Evulate(0f, 2f)));
				GUI.DrawTexture(new Rect(GUIWrapper.screenWidth - m_smoother.Evulate(0f, width), 0, width, height), textureBanner, ScaleMode.ScaleAndCrop);
				GUI.color = Color.white;
			}
			break;
		case State.BannerShow:
			{
				GUIStyle styleBanner = GUI.skin.GetStyle("you_won");
				Texture textureBanner = styleBanner.normal.background;

				float originHeight = GUIWrapper.screenHeight;
				float originWidth = originHeight * textureBanner.width / textureBanner.height;

				float targetWidth = GUIWrapper.screenWidth;
				float targetHeight = targetWidth * textureBanner.height / textureBanner.width;

				// Each of x, y, width and height runs from BannerMove's final frame
				// (right-aligned, full height) to Label's frame (full width, vertically centred).
				// This lets the hand-over between states show no jump.
				GUI.DrawTexture(new Rect(
					m_smoother.Evulate(GUIWrapper.screenWidth - originWidth, 0),
					m_smoother.Evulate(0, (GUIWrapper.screenHeight - targetHeight) / 2),
					m_smoother.Evulate(originWidth, targetWidth),
					m_smoother.Evulate(originHeight, targetHeight)), 
					textureBanner, ScaleMode.ScaleToFit, false);
			}
			break;
		case State.Label:
			{
				GUIStyle styleBanner = GUI.skin.GetStyle("you_won");
				Texture textureBanner = styleBanner.normal.background;

				float width = GUIWrapper.screenWidth;
				float height = width * textureBanner.height / textureBanner.width;

				GUI.DrawTexture(new Rect(0, (GUIWrapper.screenHeight - height) / 2, width, height), textureBanner, ScaleMode.ScaleToFit, false);

				string text = string.Empty;
				
				text = "Tap to continue";
				
				// Same pulse as the defeat screen: the alpha is |sin(π/2 · elapsed)|, peaking 1
				// second after entering Label.
				float factor = Mathf.Abs(Mathf.Sin((Time.time - m_beginTime) * Mathf.PI / 2));				
				GUIUtils.DrawOutline(new Rect(0, (GUIWrapper.screenHeight + height) / 2, GUIWrapper.screenWidth, 40), text, GUI.skin.GetStyle("game_over_label"), new Color(0f, 0f, 0f, factor), new Color(1f, 1f, 1f, factor), 2);

				if (GUI.Button(new Rect(0, 0, GUIWrapper.screenWidth, GUIWrapper.screenHeight), GUIContent.none, GUIStyle.none))
				{
					GameManager.instance.LoadMenu(MenuPage.Main);
				}
			}
			break;
		}

		if (GUIManager.instance.IsFront(_ID))
		{
			GUI.FocusWindow(_ID);
			GUI.BringWindowToFront(_ID);
		}
	}

	private void Update()
	{
		m_pool.update();
	}

	public void UpdateState(State _state)
	{
		switch (_state)
		{
		case State.BannerMove:
		case State.BannerShow:
			m_smoother.Update();
			break;
		}
	}

	public void ChangeState(State _state)
	{
		switch (_state)
		{
		case State.BannerMove:
			GUIPanel.instance.Enable = false;
			// BannerMove uses Smoother(0.5f), while the other states use the default constructor.
			m_smoother = new Smoother(0.5f);
			m_smoother.Enable = true;
			break;
		case State.BannerShow:
			m_smoother = new Smoother();
			m_smoother.Enable = true;
			break;
		case State.Label:
			m_smoother = new Smoother();
			m_smoother.Enable = true;
			m_beginTime = Time.time;
			break;
		}
	}
}
