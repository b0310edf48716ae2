/*
 * Shows a centred window where the player types a friend's name and sends a friend request to the
 * server. Only one window exists at a time. Instantiate destroys any earlier window before
 * creating a new one, and the static Remove destroys the current one. The window also closes
 * itself when the connection state reports offline.
 */
using UnityEngine;


[AddComponentMenu("GUI/Windows/GUIAddFriend")]
public class GUIAddFriend : MonoBehaviour
{
	private int m_UniqueId = 0;
	private Rect m_WndPos;
	private string m_UserName = string.Empty;

	private static GUIAddFriend m_Instance = null;

	public static GUIAddFriend Instantiate()
	{
		if (m_Instance != null)
		{
			// Destroying the old window first keeps m_Instance pointing at the only live window.
			Destroy(m_Instance.gameObject);
		}

		m_Instance = Utility.CreateObject<GUIAddFriend>(null, "GUIAddFriend");

		return m_Instance;
	}

	public static void Remove()
	{
		if (m_Instance != null)
		{
			Destroy(m_Instance.gameObject);
		}
		m_Instance = null;
	}

	void OnEnable()
	{
		EventSink.ConnectionState += new ConnectionStateEventHandler(EventSink_ConnectionState);
	}

	void OnDisable()
	{
		EventSink.ConnectionState -= new ConnectionStateEventHandler(EventSink_ConnectionState);
	}

	// Use this for initialization
	void Start()
	{
		m_UniqueId = GUIManager.instance.UniqueId;
		m_WndPos = new Rect((Screen.width - 400) / 2, (Screen.height - 200) / 2, 400, 150);
	}

	void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(0))
			return;

		m_WndPos = GUI.Window(m_UniqueId, m_WndPos, OnWindow, GUIContent.none);
		GUI.BringWindowToFront(m_UniqueId);
		GUI.FocusWindow(m_UniqueId);
	}

	void OnWindow(int _WindowID)
	{
		GUI.Label(new Rect(10, 10, 380, 70), "Enter your friend name to submit request");
        
		m_UserName = GUI.TextField(new Rect(10, 90, 380, 20), m_UserName, 30);
		// The text is trimmed on every frame, so leading and trailing spaces are stripped as they
		// are typed. The field also caps input at 30 characters.
		m_UserName = m_UserName.Trim();
		// Cancel сlick
		if (GUI.Button(new Rect(95, 120, 100, 20), "Cancel"))
		{
			Remove();			
		}

		if (GUI.Button(new Rect(205, 120, 100, 20), "Submit"))
		{
			GameClient.instance.Send(new Network.FriendRequest(m_UserName));
			Remove();
		}

		
		// private window drag
		GUI.DragWindow();
	}

	void EventSink_ConnectionState(ConnectionStateEventArgs _args)
	{
		if (!_args.Online)
		{
			Remove();
		}
	}
}
