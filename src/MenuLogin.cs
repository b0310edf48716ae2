/*
 * Drives the start screen's login and registration UI with immediate-mode GUI. A docked side panel
 * switches between a login window and a registration window, or starts an offline game. Each popup
 * is drawn through the m_MenuMethod delegate, and OpenMenuMethod replaces that delegate only after
 * the outgoing Smoother animations have had time to finish, through a delayed ContinueMenuMethod.
 * Pressing Login or Register shows a waiting overlay and connects; EventSink's connection and
 * account events then send the credentials, report failures, or store the account and load the
 * online menu. On devices the fields are edited through one shared touch-screen keyboard, and in
 * the editor through ordinary text fields.
 */
using UnityEngine;
using Network;

[AddComponentMenu("Menu/MenuLogin")]
public class MenuLogin : MonoBehaviour
{
	public GUISkin m_Skin;
	public AudioClip m_MenuChange;
	public AudioClip m_MenuClick;
	
	/// <summary>
	/// Window id shared by the login and register popups; only one is drawn per frame because
	/// m_MenuMethod selects one of them.
	/// </summary>
	private int m_PopupID;
	
	private string m_LoginUser = string.Empty;
	private string m_LoginPass = string.Empty;
	
	private string m_NewUser = string.Empty;
	private string m_NewFPass = string.Empty;
	private string m_NewMail = string.Empty;
	private string m_NewSPass = string.Empty;
	
	/// <summary>
	/// Says which string the shared touch keyboard writes into. Each window's switch handles only
	/// its own members, so a keyboard left open from the other window changes nothing.
	/// </summary>
	enum FieldType
	{
		Login_Name,
		Login_Password,
		Register_Name,
		Register_Mail,
		Register_Password1,
		Register_Password2,
	}
	
	/// <summary>
	/// Delegate that OnGUI calls to draw the current popup. Other methods compare it by reference
	/// to tell whether login or registration is showing. It stays null until the first
	/// ContinueMenuMethod runs.
	/// </summary>
	private System.Action m_MenuMethod;
	/// <summary>
	/// Pending popup method and its incoming animations, set by OpenMenuMethod and applied by
	/// ContinueMenuMethod.
	/// </summary>
	private System.Action m_NewMethod;
	private Smoother[] m_AnimsIn;
	
	/// <summary>
	/// Animation for the side panel; m_Login and m_Register drive the slide of their popups.
	/// </summary>
	private Smoother m_Menu = new Smoother ();
	private Smoother m_Login = new Smoother ();
	private Smoother m_Register = new Smoother ();
	
	private TouchScreenKeyboard m_Keyboard;
	private FieldType m_FieldType;
	// Use this for initialization
	private void Start ()
	{
		m_PopupID = GUIManager.instance.UniqueId;
		// Pre-fills the login fields with the name saved by the last successful login or
		// registration, and the password of this run's last one.
		m_LoginUser = Account.instance.Login;
		m_LoginPass = Account.instance.Password;
		
		// Nothing is animating out at start, so the switch is invoked with a zero delay; until it
		// runs, m_MenuMethod is null and OnGUI draws only the side panel.
		OpenMenuMethod (MenuMethod_MenuLogin, new[] {m_Menu, m_Login});
	}
	
	private void OnEnable ()
	{
		// These pair with the removals in OnDisable. A new delegate for the same instance method
		// compares equal, so -= removes what += added.
		EventSink.ConnectionSuccess += new ConnectionSuccessEventHandler (EventSink_ConnectionSuccess);
		EventSink.ConnectionFailed += new ConnectionFailedEventHandler (EventSink_ConnectionFailed);
		EventSink.DisconnectedFromServer += new DisconnectedFromServerEventHandler (EventSink_DisconnectedFromServer);

		EventSink.AccountLoginSuccess += new AccountLoginAcknowledgeEventHandler (EventSink_AccountLoginSuccess);
		EventSink.AccountLoginFailed += new AccountLoginRejectEventHandler (EventSink_AccountLoginFailed);
	}
	
	private void OnDisable ()
	{
		EventSink.ConnectionSuccess -= new ConnectionSuccessEventHandler (EventSink_ConnectionSuccess);
		EventSink.ConnectionFailed -= new ConnectionFailedEventHandler (EventSink_ConnectionFailed);
		EventSink.DisconnectedFromServer -= new DisconnectedFromServerEventHandler (EventSink_DisconnectedFromServer);

		EventSink.AccountLoginSuccess -= new AccountLoginAcknowledgeEventHandler (EventSink_AccountLoginSuccess);
		EventSink.AccountLoginFailed -= new AccountLoginRejectEventHandler (EventSink_AccountLoginFailed);
	}
	
	// Update is called once per frame
	private void Update ()
	{
		m_Menu.Update ();
		m_Login.Update ();
		m_Register.Update ();
	}
	
	private void OnGUI ()
	{
		// Return early when GUIManager refuses this layer; the drawing below relies on the scaled
		// matrix that is set next and reset at the end.
		if (!GUIManager.instance.PrepareGUI (0))
			return;
		
		GUIWrapper.setupScreenMatrix ();
		
		GUIStyle win_style = m_Skin.GetStyle ("begin_menu");
		var win_img = win_style.normal.background;
		// The window is half the background texture's size, using integer division, so a 601 px
		// texture gives 300. Its x is what m_Menu.Evulate returns for screenWidth, fully off the
		// right edge, and screenWidth minus the width, docked. It sits flush with the bottom.
		var win_rect = new Rect (m_Menu.Evulate (GUIWrapper.screenWidth, GUIWrapper.screenWidth - win_img.width / 2), GUIWrapper.screenHeight - win_img.height / 2, win_img.width / 2, win_img.height / 2);
		GUI.Window (GetInstanceID (), win_rect, OnMenuWindow, GUIContent.none, win_style);
		
		if (m_MenuMethod != null)
			m_MenuMethod ();
		
		GUIWrapper.resetScreenMatrix ();
	}
	
	private void OnMenuWindow (int _WindowID)
	{
		// The toggle reads m_MenuMethod, which changes only when the outgoing animation ends, so
		// its label flips late. A second click in that time just restarts the switch, because
		// OpenMenuMethod cancels the pending one.
		if (m_MenuMethod == MenuMethod_MenuLogin) {
			GUIUtils.DrawOutline (new Rect (66, 89, 170, 46), "REGISTER", m_Skin.button, Color.black, Color.white, 2);
			// Invisible button laid over the outlined label. Hiding the keyboard first stops it
			// feeding text into the window being replaced.
			if (GUI.Button (new Rect (66, 89, 170, 46), GUIContent.none, GUIStyle.none)) {
				if (m_Keyboard != null)
					m_Keyboard.active = false;
				PlayMenuClick ();
				OpenMenuMethod (MenuMethod_MenuRegister, new[] {m_Register, m_Menu});
			}
		} else if (m_MenuMethod == MenuMethod_MenuRegister) {
			GUIUtils.DrawOutline (new Rect (66, 89, 170, 46), "LOGIN", m_Skin.button, Color.black, Color.white, 2);
			if (GUI.Button (new Rect (66, 89, 170, 46), GUIContent.none, GUIStyle.none)) {
				if (m_Keyboard != null)
					m_Keyboard.active = false;
				PlayMenuClick ();
				OpenMenuMethod (MenuMethod_MenuLogin, new[] {m_Login, m_Menu});
			}
		}
		
		// Third hit area, with nothing drawn for it here. It starts offline play once the hide
		// animation ends and logs that choice.
		if (GUI.Button (new Rect (42, 150, 184, 47), GUIContent.none, GUIStyle.none)) {
			if (m_Keyboard != null)
				m_Keyboard.active = false;
			PlayMenuClick ();
			HideMenu ("LoadOfflineGame");
			
			string eventName = "PlayGame";
			var eventParams = new System.Collections.Generic.Dictionary<string, string> ();
			eventParams.Add ("Type", "Offline");
			Flurry.logEvent (eventName, eventParams);
		}
	}
	
	private void MenuMethod_MenuLogin ()
	{
		GUIStyle win_style = m_Skin.GetStyle ("login_window");
		var win_img = win_style.normal.background;
		// Centred horizontally: with a screenWidth of 1024 and a 600 px texture, x = (1024 - 300)
		// / 2 = 362. The y value comes from m_Login.Evulate, between just above the top edge and
		// the vertical centre.
		var win_rect = new Rect ((GUIWrapper.screenWidth - win_img.width / 2) / 2, m_Login.Evulate (-win_img.height / 2, (GUIWrapper.screenHeight - win_img.height / 2) / 2), win_img.width / 2, win_img.height / 2);
		GUI.Window (m_PopupID, win_rect, OnLoginWindow, GUIContent.none, win_style);
	}
	
	private void OnLoginWindow (int _WindowID)
	{
		// Outside the editor, each field is an outline with an invisible button that opens the
		// touch keyboard for it; the keyboard's text is copied back below.
		if (!Application.isEditor) {
			GUIUtils.DrawOutline (new Rect (103, 67, 471, 47), m_LoginUser, GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
			if (GUI.Button (new Rect (103, 67, 471, 47), GUIContent.none, GUIStyle.none)) {
				m_Keyboard = TouchScreenKeyboard.Open (m_LoginUser, TouchScreenKeyboardType.NamePhonePad, false, false, false, false);
				m_FieldType = FieldType.Login_Name;
			}
			
			// The password is shown as one '+' per character, matching the mask character that the
			// editor password field uses.
			GUIUtils.DrawOutline (new Rect (125, 157, 425, 39), new string ('+', m_LoginPass.Length), GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
			if (GUI.Button (new Rect (125, 157, 425, 39), GUIContent.none, GUIStyle.none)) {
				m_Keyboard = TouchScreenKeyboard.Open (m_LoginPass, TouchScreenKeyboardType.NamePhonePad, false, false, true, false);
				m_FieldType = FieldType.Login_Password;
			}
			
			// Runs every frame while a keyboard object exists, even after it was closed, so the
			// chosen field keeps taking the keyboard's last text.
			if (m_Keyboard != null) {
				switch (m_FieldType) {
				case FieldType.Login_Name:
					m_LoginUser = m_Keyboard.text;
					break;
				case FieldType.Login_Password:
					m_LoginPass = m_Keyboard.text;
					break;
				}
			}
		} else {
			DrawLoginFields ();	
		}
		
		// Naming and then focusing this button moves keyboard focus off the text fields.
		GUI.SetNextControlName ("Button_Login");
		if (GUI.Button (new Rect (273, 230, 132, 43), GUIContent.none, GUIStyle.none)) {
			if (m_Keyboard != null)
				m_Keyboard.active = false;
			
			GUI.FocusControl ("Button_Login");
			PlayMenuClick ();
			GUIWaiting.Instantiate (true);
			// This only connects; EventSink_ConnectionSuccess sends the credentials once the
			// connection is up.
			GameClient.instance.Connect ();
		}
	}
	
	private void MenuMethod_MenuRegister ()
	{
		GUIStyle win_style = m_Skin.GetStyle ("register_window");
		var win_img = win_style.normal.background;
		var win_rect = new Rect ((GUIWrapper.screenWidth - win_img.width / 2) / 2, m_Register.Evulate (-win_img.height / 2, (GUIWrapper.screenHeight - win_img.height / 2) / 2), win_img.width / 2, win_img.height / 2);
		GUI.Window (m_PopupID, win_rect, OnRegisterWindow, GUIContent.none, win_style);
	}
	
	private void OnRegisterWindow (int _WindowID)
	{
		if (!Application.isEditor) {
			GUIUtils.DrawOutline (new Rect (106, 68, 466, 36), m_NewUser, GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
			if (GUI.Button (new Rect (106, 68, 466, 36), GUIContent.none, GUIStyle.none)) {
				m_Keyboard = TouchScreenKeyboard.Open (m_NewUser, TouchScreenKeyboardType.NamePhonePad, false, false, false, false);
				m_FieldType = FieldType.Register_Name;
			}
			
			GUIUtils.DrawOutline (new Rect (118, 155, 445, 35), m_NewMail, GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
			if (GUI.Button (new Rect (118, 155, 445, 35), GUIContent.none, GUIStyle.none)) {
				m_Keyboard = TouchScreenKeyboard.Open (m_NewMail, TouchScreenKeyboardType.EmailAddress, false, false, false, false);
				m_FieldType = FieldType.Register_Mail;
			}
			
			GUIUtils.DrawOutline (new Rect (126, 228, 194, 35), new string ('+', m_NewFPass.Length), GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
			if (GUI.Button (new Rect (126, 228, 194, 35), GUIContent.none, GUIStyle.none)) {
				m_Keyboard = TouchScreenKeyboard.Open (m_NewFPass, TouchScreenKeyboardType.NamePhonePad, false, false, true, false);
				m_FieldType = FieldType.Register_Password1;
			}
			
			GUIUtils.DrawOutline (new Rect (334, 228, 194, 35), new string ('+', m_NewSPass.Length), GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
			if (GUI.Button (new Rect (334, 228, 194, 35), GUIContent.none, GUIStyle.none)) {
				m_Keyboard = TouchScreenKeyboard.Open (m_NewSPass, TouchScreenKeyboardType.NamePhonePad, false, false, true, false);
				m_FieldType = FieldType.Register_Password2;
			}
			
			if (m_Keyboard != null) {
				switch (m_FieldType) {
				case FieldType.Register_Name:
					m_NewUser = m_Keyboard.text;
					break;
				case FieldType.Register_Mail:
					m_NewMail = m_Keyboard.text;
					break;
				case FieldType.Register_Password1:
					m_NewFPass = m_Keyboard.text;
					break;
				case FieldType.Register_Password2:
					m_NewSPass = m_Keyboard.text;
					break;
				}
			}
		} else {
			DrawRegisterFields ();
		}
		
		GUI.SetNextControlName ("Button_Register");
		if (GUI.Button (new Rect (265, 298, 132, 43), GUIContent.none, GUIStyle.none)) {
			if (m_Keyboard != null)
				m_Keyboard.active = false;
			
			GUI.FocusControl ("Button_Register");
			PlayMenuClick ();
			// Checks only that the two passwords match, so two empty passwords pass. Name, mail
			// and password content are judged by the server, and its rejections arrive in
			// EventSink_AccountLoginFailed.
			if (m_NewFPass == m_NewSPass) {
				GUIWaiting.Instantiate (true);
				GameClient.instance.Connect ();
			} else {
				GUIMessage.Instantiate (400, 200, "Passwords must be identical", false);
			}
		}
	}
	
	/// <summary>
	/// Picks the request by the popup that is showing. If m_MenuMethod is still null, nothing is
	/// sent and the waiting overlay stays.
	/// </summary>
	private void EventSink_ConnectionSuccess ()
	{
		if (m_MenuMethod == MenuMethod_MenuLogin) {
			GameClient.instance.Send (new AccountLogin (m_LoginUser, m_LoginPass));
		} else if (m_MenuMethod == MenuMethod_MenuRegister) {
			GameClient.instance.Send (new AccountRegister (m_NewUser, m_NewMail, m_NewFPass));
		}
	}
	
	private void EventSink_ConnectionFailed ()
	{
		GUIWaiting.Remove ();
		GUIMessage.Instantiate (400, 200, "Cant connect to server", false);
	}
	
	private void EventSink_DisconnectedFromServer ()
	{
		GUIWaiting.Remove ();
		GUIMessage.Instantiate (400, 200, "Cant connect to server", false);
	}
	
	/// <summary>
	/// Registration rejections arrive through this same event. The connection is dropped first, so
	/// each attempt connects again from scratch. A reason not listed in the active branch removes
	/// the overlay without showing any message.
	/// </summary>
	private void EventSink_AccountLoginFailed (ALRReason _reason)
	{
		GameClient.instance.Disconnect ();
		GUIWaiting.Remove ();
		if (m_MenuMethod == MenuMethod_MenuLogin) {
			switch (_reason) {
			case ALRReason.Invalid:
			case ALRReason.BadPass:
				GUIMessage.Instantiate (400, 200, "Invalid account name or password", false);
				break;
			case ALRReason.BadComm:
				GUIMessage.Instantiate (400, 200, "Cant login to account from this IP", false);
				break;
			case ALRReason.InvalidVersion:
				GUIMessage.Instantiate (400, 200, "New client released. Please update game client.", false);
				break;
			case ALRReason.Blocked:
				GUIMessage.Instantiate (400, 200, "This account was banned", false);
				break;
			}
		} else if (m_MenuMethod == MenuMethod_MenuRegister) {
			switch (_reason) {
			case ALRReason.InUse:
				GUIMessage.Instantiate (400, 200, "This name is already taken. Try another name.", false);
				break;
			case ALRReason.BadName:
				GUIMessage.Instantiate (400, 200, "Invalid name", false);
				break;
			case ALRReason.BadMail:
				GUIMessage.Instantiate (400, 200, "Invalid e-mail", false);
				break;
			case ALRReason.BadPass:
				GUIMessage.Instantiate (400, 200, "Invalid password", false);
				break;
			case ALRReason.InvalidVersion:
				GUIMessage.Instantiate (400, 200, "New client released. Please update game client.", false);
				break;
			case ALRReason.Invalid:
			case ALRReason.BadComm:
				GUIMessage.Instantiate (400, 200, "Cant login to account from this IP", false);
				break;
			}
		}
	}
	
	/// <summary>
	/// Acknowledges both login and registration. Credentials are saved from the popup that was
	/// showing; for registration that is the first password, which the register button checked
	/// against the second. Id and battle id are stored in either case before the online menu loads.
	/// </summary>
	private void EventSink_AccountLoginSuccess (int _accountID, Shared.Scripts.Common.BattleID _battleID)
	{
		GUIWaiting.Remove ();
		
		if (m_MenuMethod == MenuMethod_MenuLogin) {
			Account.instance.Login = m_LoginUser;
			Account.instance.Password = m_LoginPass;
			
			string eventName = "PlayGame";
			var eventParams = new System.Collections.Generic.Dictionary<string, string> ();
			eventParams.Add ("Type", "Login");
			Flurry.logEvent (eventName, eventParams);
		} else if (m_MenuMethod == MenuMethod_MenuRegister) {
			Account.instance.Login = m_NewUser;
			Account.instance.Password = m_NewFPass;
			
			string eventName = "PlayGame";
			var eventParams = new System.Collections.Generic.Dictionary<string, string> ();
			eventParams.Add ("Type", "Register");
			Flurry.logEvent (eventName, eventParams);
		}
		
		Account.instance.Id = _accountID;
		Account.instance.BattleID = _battleID;
		
		HideMenu ("LoadOnlineGame");
	}
	
	private void DrawLoginFields ()
	{
		GUIUtils.DrawOutline (new Rect (103, 67, 471, 47), m_LoginUser, GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
		// Editor path. The name and password here are limited to 30 characters, while the
		// registration name allows 50.
		m_LoginUser = GUI.TextField (new Rect (103, 67, 471, 47), m_LoginUser, 30);
		GUIUtils.DrawOutline (new Rect (125, 157, 425, 39), new string ('+', m_LoginPass.Length), GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
		m_LoginPass = GUI.PasswordField (new Rect (125, 157, 425, 39), m_LoginPass, '+', 30);
	}
	
	private void DrawRegisterFields ()
	{
		GUIUtils.DrawOutline (new Rect (106, 68, 466, 36), m_NewUser, GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
		m_NewUser = GUI.TextField (new Rect (106, 68, 466, 36), m_NewUser, 50);

		GUIUtils.DrawOutline (new Rect (118, 155, 445, 35), m_NewMail, GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
		m_NewMail = GUI.TextField (new Rect (118, 155, 445, 35), m_NewMail, 30);

		GUIUtils.DrawOutline (new Rect (126, 228, 194, 35), new string ('+', m_NewFPass.Length), GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
		m_NewFPass = GUI.PasswordField (new Rect (126, 228, 194, 35), m_NewFPass, '+', 30);

		GUIUtils.DrawOutline (new Rect (334, 228, 194, 35), new string ('+', m_NewSPass.Length), GUI.skin.textField, Color.black, Utility.CreateColor (210, 210, 210), 2);
		m_NewSPass = GUI.PasswordField (new Rect (334, 228, 194, 35), m_NewSPass, '+', 30);
	}

	/// <summary>
	/// Waits for the longest current Phase of the three animations, so the menu has slid away
	/// before the named method runs. _RunMethod is passed to Invoke by name, so renaming
	/// LoadOfflineGame or LoadOnlineGame breaks the call without a compile error.
	/// </summary>
	private void HideMenu (string _RunMethod)
	{
		GUIBlocker.Instantiate ();
		
		if (m_MenuChange != null)
			AudioSource.PlayClipAtPoint (m_MenuChange, Vector3.zero);
		
		float phase = 0;
		phase = Mathf.Max (m_Menu.Phase, m_Login.Phase);
		phase = Mathf.Max (phase, m_Register.Phase);

		m_Menu.Enable = false;
		m_Login.Enable = false;
		m_Register.Enable = false;

		Invoke (_RunMethod, phase);
	}
	
	private void LoadOfflineGame ()
	{
		GameManager.instance.LoadMenu (MenuPage.Main);
	}
	
	private void LoadOnlineGame ()
	{
		GameManager.instance.LoadConnector ();
		GameManager.instance.LoadMenu (MenuPage.Main);
	}
	
	/// <summary>
	/// Disables every animation not listed in _anim_in, then waits the longest of their Phase
	/// values before ContinueMenuMethod enables the listed ones and swaps the popup. Example: going
	/// from login to register with {m_Register, m_Menu}, only m_Login slides out, so the delay is
	/// m_Login.Phase, and m_Menu is left as it is.
	/// </summary>
	private void OpenMenuMethod (System.Action _Method, Smoother[] _anim_in)
	{
		if (m_MenuChange != null)
			AudioSource.PlayClipAtPoint (m_MenuChange, Vector3.zero);
		
		m_NewMethod = _Method;
		m_AnimsIn = _anim_in;
	
		var anim_out = new System.Collections.Generic.List<Smoother> ();
		anim_out.Add (m_Login);
		anim_out.Add (m_Register);
		anim_out.Add (m_Menu);

		if (m_AnimsIn != null) {
			foreach (var anim in m_AnimsIn) {
				if (anim_out.Contains (anim))
					anim_out.Remove (anim);
			}
		}

		float phase = 0;
		foreach (var anim in anim_out) {
			anim.Enable = false;
			phase = Mathf.Max (phase, anim.Phase);
		}
		
		// Cancelling first means only the latest requested switch completes.
		CancelInvoke ("ContinueMenuMethod");
		Invoke ("ContinueMenuMethod", phase);
	}
	
	private void ContinueMenuMethod ()
	{
		// m_NewMethod becomes current only here, after the outgoing windows have had their time to
		// leave.
		m_MenuMethod = m_NewMethod;	
		
		if (m_AnimsIn != null)	
		foreach (var anim in m_AnimsIn) {
			anim.Enable = true;
		}
	}

	private void PlayMenuClick ()
	{
		if (m_MenuClick != null)
			AudioSource.PlayClipAtPoint (m_MenuClick, Vector3.zero);
	}
}
