/*
 * A text field entry for GUIGump, built from tokens: name, x, y, width, height, colour (forced
 * opaque), field ID, string index for the initial text and maximum length. GUIGump reads FieldID
 * and Text when it sends a reply.
 */
using System;
using UnityEngine;


public class GumpTextField : IGumpEntry
{
	private Rect m_Rect;
	private Color m_Color;
	private UInt32 m_FieldID;
	private string m_Text;
	private int m_Size;
	
	public GumpTextField(string[] _gump, string[] _strings)
	{
		m_Rect = new Rect(Convert.ToInt32(_gump[1]), Convert.ToInt32(_gump[2]), Convert.ToInt32(_gump[3]), Convert.ToInt32(_gump[4]));
		m_Color = Utility.CreateColorFromARGB(Convert.ToUInt32(_gump[5]) | 0xFFu << 24);
		m_FieldID = Convert.ToUInt32(_gump[6]);
		m_Text = _strings[Convert.ToInt32(_gump[7])];
		m_Size = Convert.ToInt32(_gump[8]);
	}
	
	public void OnGUI(GUIGump _Window)
	{
		GUIStyle styleTextField = new GUIStyle(GUI.skin.textField);
		styleTextField.normal.textColor = m_Color;
		
		string text = GUI.TextField(m_Rect, m_Text, m_Size, styleTextField);
		// While the window is sending, edits are discarded, so the stored text stays what was
		// submitted.
		if (!_Window.Sending)
		{// Don't change if resend and recreate gui;
			m_Text = text;
		}
	}
	
	public UInt32 FieldID
	{
		get { return m_FieldID; }
	}
	
	public string Text
	{
		get { return m_Text; }
	}
}
