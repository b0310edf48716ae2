/*
 * Builds a server-described dialog window from a text layout and sends the player's answer back.
 * Init parses brace-delimited entries into pages of token arrays, reads window flags, registers
 * the window as modal unless told otherwise, and shows page 0. DisplayPage turns one page's tokens
 * into entry objects through the name registry filled in Awake. Entries draw themselves in
 * OnGUI_Window and call back into Send or DisplayPage. Send posts the button ID with the text
 * field contents and freezes the window while Sending is true, and a server disconnect destroys
 * the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("Scripts/GUI/GUIGump")]
public class GUIGump : MonoBehaviour
{
	private Rect m_WndRect = new Rect();
	private UInt32 m_Serial;
	private UInt32 m_TypeId;
	private bool m_NoMove = false;
	private bool m_NoModal = false;
	private string[] m_Strings;
	private IGumpEntry[] m_Page;
	private bool m_Sending = false;
	
	/// <summary>
	/// Maps a page index to its entries. Each entry is the space-split tokens of one braced
	/// segment, with the element name first.
	/// </summary>
	private Dictionary<int, List<string[]>> m_Pages = new Dictionary<int, List<string[]>>();
	/// <summary>
	/// Maps an entry's first token to the type built for it. Entries whose name is not registered
	/// become null slots that OnGUI_Window skips.
	/// </summary>
	private Dictionary<string, Type> m_Registry = new Dictionary<string, Type>();
	
	public UInt32 Serial
	{
		get { return m_Serial; }
	}
	public UInt32 TypeId
	{
		get { return m_TypeId; }
	}
	
	public bool Sending
	{
		get { return m_Sending; }
	}
	
	// Use this for initialization
	void Awake()
	{
		m_Registry["Label"] = typeof(GumpLabel);
		m_Registry["Button"] = typeof(GumpButton);
		m_Registry["TextField"] = typeof(GumpTextField);
	}
	
	void OnEnable()
	{
		EventSink.DisconnectedFromServer += new DisconnectedFromServerEventHandler(EventSink_DisconnectedFromServer);
	}
	
	void OnDisable()
	{
		EventSink.DisconnectedFromServer -= new DisconnectedFromServerEventHandler(EventSink_DisconnectedFromServer);
		
		if (!m_NoModal)
		{
			GUIManager.instance.PopModal(GetInstanceID());
		}
	}
	
	void Start()
	{
		
	}
	
	void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(GetInstanceID()))
			return;
		
		// While a response is in flight, only Repaint events go through. Clicks and typing are
		// ignored, but the window and its "sending" box still draw.
		if (m_Sending)
		{
			if (Event.current.type != EventType.Repaint)
			{
				return;
			}
		}
		
		m_WndRect = GUI.Window(GetInstanceID(), m_WndRect, OnGUI_Window, GUIContent.none);
	}
	
	void OnGUI_Window(int _WindowID)
	{
		if (m_Page == null)
			return;
		
		foreach (IGumpEntry entry in m_Page)
		{
			if (entry != null)
			{
				entry.OnGUI(this);
			}
		}
		
		if (!m_NoMove && !m_Sending)
		{
			GUI.DragWindow();
		}
		
		if (m_Sending)
		{
			GUI.Box(new Rect(0, 0, m_WndRect.width, m_WndRect.height), "sending", "sending");
		}
	}
	
	public void Init(UInt32 _Serial, UInt32 _TypeId, UInt32 _Width, UInt32 _Height, string _gumps, string[] _strings)
	{
		m_Serial = _Serial;
		m_TypeId = _TypeId;
		m_Strings = _strings;
		
		m_WndRect = new Rect((Screen.width - _Width) / 2, (Screen.height - _Height) / 2, _Width, _Height);
		
		int frist = 0;
		int second = 0;
		
		List<string[]> page = null;
		
		// A segment runs from the most recent '{' to the next '}', e.g. "{Page 0}{nomove}". A Page
		// token starts a list that later element entries go into. The nomove and nomodal tokens
		// set flags, and the other listed keywords are dropped.
		for (int i = 0; i < _gumps.Length; ++i)
		{
			if (_gumps[i] == '{')
				frist = i;
			
			if (_gumps[i] == '}')
			{
				second = i;
				string gump = _gumps.Substring(frist + 1, second - frist - 1);
				
				string[] tokens = gump.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
				
				if (tokens.Length == 0)
					continue;
				
				if ("Page" == tokens[0])
				{
					int idx = Convert.ToInt32(tokens[1]);
					if (!m_Pages.ContainsKey(idx))
					{
						page = new List<string[]>();
						m_Pages[idx] = page;
					}
				}
				else
				{
					if ("noclose" == tokens[0])
						continue;
					else if ("nomove" == tokens[0])
						m_NoMove = true;
					else if ("nodispose" == tokens[0])
						continue;
					else if ("noresize" == tokens[0])
						continue;
					else if ("nomodal" == tokens[0]) 
						m_NoModal = true;
					else if ("name" == tokens[0])
						continue;
					else
						page.Add(tokens);
				}
			}
		}
		
		// All flags are parsed before this point, so a nomodal anywhere in the layout suppresses
		// the push. OnDisable pops under the same test.
		if (!m_NoModal)
		{
			GUIManager.instance.PushModal(GetInstanceID());
		}
		
		DisplayPage(0);
	}
	
	public void DisplayPage(int _Page)
	{
		// Throws KeyNotFoundException if the layout has no page with this index, and that includes
		// page 0 during Init.
		List<string[]> page = m_Pages[_Page];
		m_Page = new IGumpEntry[page.Count];
		
		for (int i = 0; i < page.Count; ++i)
		{			
			string[] gump = page[i];
			
			Type type;
			if (m_Registry.TryGetValue(gump[0], out type))
			{
				// Each entry type is built through a constructor that takes the token array and
				// the string table.
				m_Page[i] = (IGumpEntry)Activator.CreateInstance(type, new object[]{gump, m_Strings});
			}
		}
	}
	
	public void Send(UInt32 _ButtonId)
	{
		// When offline, nothing is sent; a message box offers OK, which destroys this window.
		if (Connector.instance.Status == Connector.State.Online)
		{
			m_Sending = true;
			GameClient.instance.Send(new Network.DisplayGumpResponse(m_Serial, m_TypeId, _ButtonId, GetSwitchStates(), GetEntryStates()));
		}
		else
		{
			GUIMessage msg = Utility.CreateObject<GUIMessage>(GUIManager.instance.transform, "Message");			
				msg.Width = 400;
				msg.Height = 200;
				msg.Text = "Cant connect to server";
				msg.Props = new GUIButtonProps[] { new GUIButtonProps("OK", new GUIDelegate(CloseWindow)) };
		}
	}
	
	public void ToggleSwitch(UInt32 _GroupId, UInt32 _SwitchId)
	{
	}
	
	private void EventSink_DisconnectedFromServer()
	{
		CloseWindow();
	}

	private void CloseWindow()
	{
		DestroyImmediate(this.gameObject);
	}
	
	private List<UInt32> GetSwitchStates()
	{
		List<UInt32> switches = new List<UInt32>();
		return switches;
	}
	
	/// <summary>
	/// Collects the current text of every text field on the shown page, keyed by FieldID. If two
	/// fields share an ID, the later one wins.
	/// </summary>
	private Dictionary<UInt32, string> GetEntryStates()
	{
		Dictionary<UInt32, string> textfields = new Dictionary<UInt32, string>();
		
		foreach (IGumpEntry entry in m_Page)
		{
			if (entry is GumpTextField)
			{
				GumpTextField textfield = entry as GumpTextField;
				textfields[textfield.FieldID] = textfield.Text;
			}
		}
		
		return textfields;
	}
}
