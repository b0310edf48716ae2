/*
 * Shows the defeat screen as a full-screen modal window driven by a two-state pool. In Banner, the
 * "you_lose" banner is drawn scaled by the smoother's factor, while the same smoother drives the
 * ramp offset of the Viewer's grayscale effect. In Label, the banner sits at full width under a
 * pulsing "Tap to continue" caption, and a tap anywhere loads the main menu. The modal is pushed
 * in Start and popped in OnDestroy.
 */
using UnityEngine;


[AddComponentMenu("GUI/Scripts/GUIGameLose")]
public class GUIGameLose : GUIWindow
{
	public enum State
	{
		Banner,
		Label
	}
	
	private StatesPool<State> m_pool = new StatesPool<State>();
	
	private GrayscaleEffect m_effect = null;
	private float m_beginTime;

	Smoother m_smoother = new Smoother();
	
	public static GUIWindow Instantiate()
	{
		return Utility.CreateObject<GUIGameLose>(null, "GameOver");
	}

	private void Start()
	{
		GUIManager.instance.PushModal(GetInstanceID());
		
		// The delegates are assigned before the states are set up, and Update ticks the pool every
		// frame.
		m_pool.updateDelegate = new StatesPool<State>.UpdateState(UpdateState);
		m_pool.changeDelegate = new StatesPool<State>.ChangeState(ChangeState);
		
		m_pool.set(State.Banner, 0);
		m_pool.add(State.Label, 1);

		// The Viewer must carry a GrayscaleEffect, because UpdateState and ChangeState use
		// m_effect directly.
		m_effect = Viewer.instance.GetComponent<GrayscaleEffect>();
	}
	
	private void OnDestroy()
	{
		GUIManager.instance.PopModal(GetInstanceID());
	}
	
	private void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(GetInstanceID()))
			return;
		
		// Compact screens get a scale of 2 and others 1. The matrix is reset after the window so
		// later GUI drawing is unaffected.
		GUIWrapper.setupScreenMatrix(GUIWrapper.isCompactScreen ? 2 : 1);
		GUI.Window(GetInstanceID(), new Rect(0, 0, GUIWrapper.screenWidth, GUIWrapper.screenHeight), OnWindow, GUIContent.none, GUIStyle.none);
		GUIWrapper.resetScreenMatrix();
	}
	
	void OnWindow(int _ID)
	{
		switch (m_pool.state)
		{
		case State.Banner:
			{
				GUIStyle style = GUI.skin.GetStyle("you_lose");
				Texture texture = style.normal.background;

				float width = GUIWrapper.screenWidth;
				// Height keeps the texture's aspect ratio at full screen width. For example, a
				// 1024x256 texture on an 800-wide screen is drawn 200 high.
				float height = width * texture.height / texture.width;

				float factor = m_smoother.Evulate(10f, 1f);
				// The rect stays centred for any factor f, with a drawn size of width*f by
				// height*f.
				GUI.DrawTexture(new Rect(((GUIWrapper.screenWidth - width * factor) / 2), (GUIWrapper.screenHeight - height * factor) / 2, width * factor, height * factor), texture, ScaleMode.ScaleToFit, false);
			}
			break;
		case State.Label:
			{
				GUIStyle styleBanner = GUI.skin.GetStyle("you_lose");
				Texture textureBanner = styleBanner.normal.background;

				float width = GUIWrapper.screenWidth;
				float height = width * textureBanner.height / textureBanner.width;

				GUI.DrawTexture(new Rect((GUIWrapper.screenWidth - width) / 2, (GUIWrapper.screenHeight - height) / 2, width, height), textureBanner, ScaleMode.ScaleToFit, false);

				string text = string.Empty;

				text = "Tap to continue";

				// The caption's alpha follows |sin(π/2 · elapsed)|. It is 0 at 0 s, 1 at 1 s and
				// back to 0 at 2 s, so it pulses every two seconds.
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
		case State.Banner:
			m_smoother.Update();
			m_effect.rampOffset = m_smoother.Evulate(1f, 0f);
			break;
		case State.Label:
			m_effect.rampOffset = 0f;
			break;
		}
	}
	
	public void ChangeState(State _state)
	{
		switch (_state)
		{
		case State.Banner:
			// Entering Banner hides GUIPanel and enables both the smoother and the grayscale
			// effect.
			GUIPanel.instance.Enable = false;
			m_smoother.Enable = true;
			m_effect.enabled = true;
			break;
		case State.Label:
			m_beginTime = Time.time;
			break;
		}
	}
}
