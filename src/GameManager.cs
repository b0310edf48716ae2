/*
 * Persistent manager that survives scene loads, applies device settings on wake, sends the player
 * to the login scene and starts a background fetch of a remote JSON config. The static instance is
 * set in Awake, so other code can reach it only after this component has woken. Pause works as a
 * counter rather than a flag, so nested pause requests stack and time resumes only after each one
 * is released. Menu, loading and login scene switches go through here, and the
 * ConnectedFromOtherDevice event drops the connector and shows a message that leads back to login.
 */
using System.Collections;
using UnityEngine;
using Item;
using LitJson;
using Shared.Scripts.Common;

[AddComponentMenu("Scripts/Managers/GameManager")]
public class GameManager : MonoBehaviour {
	public static GameManager instance;
	private Connector m_Connector;
	/// <summary>
	/// Count of outstanding pause requests, kept at zero or above by the Pause setter.
	/// </summary>
	private int m_Pauses;
	
	private void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = true;
		Application.LoadLevel("MenuLogin");
		EventSink.ConnectedFromOtherDevice += new ConnectedFromOtherDeviceEventHandler(EventSink_ConnectedFromOtherDevice);

		Flurry.initialize(AppConfig.FLURRY_ID);
		
		Debug.Log(string.Format("Device model = {0}, device name = {1}, device type = {2}, device unique identificator = {3}, screen dpi = {4}, width = {5}, height = {6}, diagonal = {7}, OS = {8}", 
				SystemInfo.deviceModel, SystemInfo.deviceName, SystemInfo.deviceType, SystemInfo.deviceUniqueIdentifier, Screen.dpi, Screen.width, Screen.height, GUIWrapper.screenDiagonal, SystemInfo.operatingSystem));
		Debug.Log(string.Format("Bundle identifier: {0}", LorbeTec.getBundleIdentifier()));
		Debug.Log(string.Format("Bundle version: {0}", LorbeTec.getBundleVersion()));

		StartCoroutine(DownloadConfig());
	}
	/// <summary>
	/// Setting true adds one request and setting false removes one, clamped at zero. Example: true,
	/// true, false leaves 1, so timeScale stays 0 until one more false brings it to 0 and timeScale
	/// back to 1.
	/// </summary>
	public bool Pause { get { return m_Pauses > 0; } set {
		if(value) ++m_Pauses;
		else --m_Pauses;
		m_Pauses = Mathf.Max(0, m_Pauses);
		Time.timeScale = (m_Pauses > 0) ? 0 : 1;
	}}

	public static string DocumentsPath {
		get {
			// Strips the last five characters of dataPath, cuts at the last remaining slash, and
			// appends /Documents to what is left.
			string rPath = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			string documentsPath = rPath.Substring(0, rPath.LastIndexOf('/')) + "/Documents";
			return documentsPath;
		}
	}

	public int Donates { get; set; }

	public void LoadConnector() {
		m_Connector = Utility.CreateObject<Connector>(transform, "Connector");
	}
	public void UnloadConnector() {
		if(m_Connector != null) {
			DestroyImmediate(m_Connector);
		}
	}
	public void LoadMenu(MenuPage _StartPage) {
		Resources.UnloadUnusedAssets();
		if(m_Connector != null) {
			m_Connector.AliveTimeout = 120.0f;
		}
		// The start page is stored statically so MenuMain can read it after its scene has loaded.
		MenuMain.StartPage = _StartPage;
		Application.LoadLevel("MenuMain");
	}
	public void LoadLevel() {
		Application.LoadLevel("MenuLoading");
	}

	#region Events
	private void EventSink_ConnectedFromOtherDevice() {
		UnloadConnector();
		// Shows a message whose button callback returns to the login scene; the connector has
		// already been unloaded by then.
		GUIMessage.Instantiate(400, 200, "This login is now being used with another device. Press button for return to login screen.", 
			true, new GUIDelegate(ReturnToLogin));
	}
	#endregion

	private void ReturnToLogin() {
		Application.LoadLevel("MenuLogin");
	}
	private IEnumerator DownloadConfig() {
		// A random rnd value from 0 to 9999 changes the URL between requests, and the OS string is
		// URL-escaped for the query.
		string url = string.Format("https://config.example/game_config.php?rnd={0}&os={1}", UnityEngine.Random.Range(0, 10000), WWW.EscapeURL(SystemInfo.operatingSystem));
		WWW www = new WWW(url);
		Debug.Log("Load config from server: "+url);
		yield return www;
		// A network error or any parse failure only logs a warning; the game carries on without
		// the config and Donates keeps its previous value.
		if(www.isDone && www.error == null) {
			try {
				JsonData json = JsonMapper.ToObject(www.text);
				Donates = (int)json["donates"];
				// The prompt appears only when the server sets redirect to 1 and CompareVersions
				// of the bundle version against the server version returns zero or less.
				if((int)json["redirect"] == 1 && Utility.CompareVersions(LorbeTec.getBundleVersion(), (string)json["version"]) <= 0)
				{
					string title = (string)json["title"];
					string message = (string)json["message"];
					bool cancel = (int)json["cancel"] == 1;
					string redirect = (string)json["url"];
					LorbeTec.Button[] buttons = null;
					// With cancel set the alert offers Go and Cancel, otherwise Go alone; every
					// button removes the waiting overlay, and Go also opens the redirect URL.
					if(cancel) {
						buttons = new LorbeTec.Button[] {
							new LorbeTec.Button() {
								Text = "Go",
								Action = () => {
									GUIWaiting.Remove();
									Application.OpenURL(redirect);
								}
							},
							new LorbeTec.Button() {
								Text = "Cancel",
								Action = () => {
									GUIWaiting.Remove();
								}
							}
						};
					} else {
						buttons = new LorbeTec.Button[] {
							new LorbeTec.Button() {
								Text = "Go",
								Action = () => {
									GUIWaiting.Remove();
									Application.OpenURL(redirect);
								}
							}
						};
					}
					// The waiting overlay is shown only when the alert call returns true, and the
					// button actions remove it again.
					if(LorbeTec.showAlertWindow(title, message, buttons)) {
						GUIWaiting.Instantiate(false);
					}
				}
			} catch(System.Exception e) {
				Debug.LogWarning("Cant parse config: " + e.ToString());
			}
		} else {
			Debug.LogWarning("Cant load config");
		}
	}
}
