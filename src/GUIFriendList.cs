/*
 * Holds the player's friends and outgoing invitations and draws them as a list window that a
 * counter button in the bottom-right corner toggles. This class never adds friends itself; the
 * lists are exposed for other code, along with AddSent and ChangeOnlineState. It asks the server
 * for the list when it starts and each time the window is opened. Pending invitation rows offer
 * accept and reject buttons that send the answer to the server, and the add button opens
 * GUIAddFriend. The last instance to wake becomes the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;


public class FriendEntry
{
	private string m_Name;
	private int m_State;

	public FriendEntry(string _Name, int _State)
	{
		m_Name = _Name;
		m_State = _State;
	}

	public string Name
	{
		get { return m_Name; }
	}

	public int State
	{
		set { m_State = value; }
		get { return m_State; }
	}
}

[AddComponentMenu("GUI/Windows/GUIFriendList")]
public class GUIFriendList : MonoBehaviour
{
	private static GUIFriendList m_Instance = null;

	public Texture2D m_AcceptTexture;
	public Texture2D m_RejectTexture;

	/// <summary>
	/// Invitation status is stored as the KeyValuePair value. Pending rows get accept and reject
	/// buttons, and any other value shows "Wait".
	/// </summary>
	private static int INVITE_STATUS_PENDING = 0;
	private static int INVITE_STATUS_SENT = 1;

	/// <summary>
	/// A friend whose state equals this value is shown as Online; every other value is shown as
	/// Offline.
	/// </summary>
	private static int FRIEND_STATE_ONLINE = 0;

	private bool m_Visible = false;
	private int m_UniqueId = 0;

	// player's friends
	private List<FriendEntry> m_Friends = new List<FriendEntry>();
	public List<FriendEntry> Friends
	{
		get { return m_Friends; }
	}

	// Player's pending and rejected invites to other players. Do not contain accept invites
	private List<KeyValuePair<string, int>> m_Invitations = new List<KeyValuePair<string, int>>();
	public List<KeyValuePair<string, int>> Invitations
	{
		get { return m_Invitations; }
	}

	Vector2 m_FriendScrollPos = Vector2.zero;

	public static GUIFriendList Instance
	{
		get { return m_Instance; }
	}

	// Use this for initialization
	void Awake()
	{
		m_Instance = this;
	}

	void Start()
	{
		m_UniqueId = GUIManager.instance.UniqueId;
		GameClient.instance.Send(new Network.FriendsListRequest());
	}

	void OnGUI()
	{
		// The scroll-view style is captured before PrepareGUI and written back after it, so the
		// scroll view keeps the style it had on entry.
		GUIStyle saveScrollViewStyle = GUI.skin.scrollView;
		if (!GUIManager.instance.PrepareGUI(0))
        {
            UnityEngine.Debug.Log("GUI not prepared " + Time.time + " event " + Event.current.type);
			return;
        }

		GUI.skin.scrollView = saveScrollViewStyle;

		GUIStyle styleFriendsButton = new GUIStyle(GUI.skin.button);
		styleFriendsButton.fontSize = 16;
		styleFriendsButton.alignment = TextAnchor.MiddleCenter;
		// The label shows the friend count followed by the invitation count in brackets, e.g. 3
		// friends and 2 invitations give "3(2)". Opening the window also requests a fresh list.
		if (GUI.Button(new Rect(Screen.width - 150 - 70, Screen.height - 40, 70, 40), m_Friends.Count.ToString() + "(" + m_Invitations.Count + ")"))
		{
			m_Visible = !m_Visible;
			if (m_Visible)
			{
				GameClient.instance.Send(new Network.FriendsListRequest());
			}
		}
		
		if (m_Visible)
		{
			GUI.Window(m_UniqueId, new Rect(Screen.width - 150 - 70, Screen.height - 40 - 350, 220, 350), OnWindow, GUIContent.none);
			GUI.BringWindowToFront(m_UniqueId);
			GUI.FocusWindow(m_UniqueId);
		}
	}

	// draw a friend list
	void OnWindow(int _WindowID)
	{
		GUIStyle styleGroup = new GUIStyle(GUI.skin.box);
		styleGroup.fontSize = 10;
		styleGroup.fontStyle = FontStyle.Normal;
		styleGroup.alignment = TextAnchor.UpperCenter;
		GUI.BeginGroup(new Rect(10, 10, 200, 300), "Friends", styleGroup);

		// Content height is 20 pixels per row plus 40. For example, 5 friends and 2 invitations
		// give 7*20+40 = 180. Scrolling starts only beyond 12 rows, where the height passes the
		// view's 280.
		m_FriendScrollPos = GUI.BeginScrollView(new Rect(10, 30, 170, 280), m_FriendScrollPos, new Rect(0, 0, 180, (m_Friends.Count + m_Invitations.Count)* 20 + 40));

		GUIStyle styleLabel = new GUIStyle(GUI.skin.label);
		styleLabel.fontSize = 8;
		styleLabel.alignment = TextAnchor.MiddleLeft;

		// ii counts rows across both loops, so invitation rows start right below the last friend
		// row.
		int ii = 0;
		for (int j = 0; j < m_Friends.Count; ++j)
		{
			GUI.Label(new Rect(5, ii * 20, 110, 20), m_Friends[j].Name, styleLabel);
			GUI.Label(new Rect(110, ii * 20, 110, 20), m_Friends[j].State == FRIEND_STATE_ONLINE ? "Online" : "Offline", styleLabel);
			++ii;
		}

		GUIStyle styleButton = new GUIStyle(GUI.skin.button);
		styleButton.fontSize = 4;
		styleButton.font = null;

		for (int j = 0; j < m_Invitations.Count; ++j)
		{
			GUI.Label(new Rect(5, ii * 20, 110, 20), m_Invitations[j].Key, styleLabel);

			if (m_Invitations[j].Value == INVITE_STATUS_PENDING)
			{
				if (GUI.Button(new Rect(120, ii * 20, 16, 16), m_AcceptTexture, styleButton))
				{
					GameClient.instance.Send(new Network.AcceptFriendInvitation(m_Invitations[j].Key));
				}

				if (GUI.Button(new Rect(140, ii * 20, 16, 16), m_RejectTexture, styleButton))
				{
					GameClient.instance.Send(new Network.RejectFriendInvitation(m_Invitations[j].Key));
				}
			}
			else
			{
				GUI.Label(new Rect(110, ii * 20, 110, 20), "Wait", styleLabel);
			}

			++ii;
		}

		GUI.EndScrollView();
		GUI.EndGroup();

		GUIStyle styleAddButton = new GUIStyle(GUI.skin.button);
		styleAddButton.fontSize = 10;
		styleAddButton.fontStyle = FontStyle.Normal;
		styleAddButton.alignment = TextAnchor.MiddleCenter;
		if (GUI.Button(new Rect(10, 320, 200, 20), "ADD FRIENDS", styleAddButton))
		{
			GUIAddFriend.Instantiate();
		}
	}

	/// <summary>
	/// Records an outgoing invitation with sent status, so its row shows "Wait" instead of buttons.
	/// No duplicate check is made, so the same name can appear in several rows.
	/// </summary>
	public void AddSent(string _AccountName)
	{
		m_Invitations.Add(new KeyValuePair<string, int>(_AccountName, INVITE_STATUS_SENT));
	}

	/// <summary>
	/// Updates only the first friend whose name matches; if none matches, nothing changes.
	/// </summary>
	public void ChangeOnlineState(string _AccountName, int _newState)
	{
		foreach (FriendEntry friend in m_Friends)
		{
			if (friend.Name == _AccountName)
			{
				friend.State = _newState;
				break;
			}
		}
	}
}
