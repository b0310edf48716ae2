/*
 * Shows a full-screen modal waiting screen while a purchase is handled. Enabling it registers the
 * window with GUIManager's modal stack, and disabling it unregisters it. Each frame it draws a
 * dimmed backdrop with a centred spinner, keeping focus while it is the front window.
 */
using System.Xml.Serialization;
using UnityEngine;

[AddComponentMenu("GUI/Windows/GUIPayment")]
public class GUIPayment : MonoBehaviour
{
    private Rect m_WndRect;

	//Indicates a unique purchase
	private string	m_InAppId;

	private	void Start()
	{
	}
	
	private void OnEnable()
	{
		// The instance ID doubles as both the modal key and the window ID, so PrepareGUI and
		// IsFront can match it.
		GUIManager.instance.PushModal(GetInstanceID());
	}
	
	private void OnDisable()
	{
		GUIManager.instance.PopModal(GetInstanceID());
	}
	
	private void OnGUI()
	{
		if(!GUIManager.instance.PrepareGUI(GetInstanceID()))
			return;

		GUIWrapper.setupScreenMatrix(GUIWrapper.scaleFactor);
			
		GUI.Window(GetInstanceID(), new Rect(0,0, GUIWrapper.screenWidth, GUIWrapper.screenHeight), DoWindow, GUIContent.none, GUIStyle.none);

		GUIWrapper.resetScreenMatrix();
	}
	
	private void DoWindow (int _ID)
	{
		GUIUtils.DrawFadeBack(_ID);
        GUIUtils.DrawLoader((Vector3)new Vector2(GUIWrapper.screenWidth / 2, GUIWrapper.screenHeight / 2), GUI.skin.GetStyle("waiting"), 360f);
		// Grabs focus only when GUIManager reports this window as the top modal.
		if(GUIManager.instance.IsFront(_ID))
		{
			GUI.FocusWindow(_ID);
			GUI.BringWindowToFront(_ID);
		}
	}

	public static GUIPayment Instantiate(string _inappid)
	{
		// Creates a GameObject named Payment with this component and records the purchase ID.
		GUIPayment _window = Utility.CreateObject<GUIPayment>(null, "Payment");
		_window.m_InAppId = _inappid;
		return _window;
	}

	private void CloseWithMessage(string _message)
	{
		// The object is destroyed before the message box is created, so the message replaces the
		// waiting screen.
		Destroy(gameObject);
        GUIMessage.Instantiate(400, 200, _message, false);
	}
}
