/*
 * A label entry for GUIGump, built from tokens: name, x, y, width, height, string index, RGB
 * colour and alignment. OR-ing 0xFF into the top byte makes the colour fully opaque, and the
 * alignment number is cast straight to TextAnchor.
 */
using System;
using UnityEngine;


public class GumpLabel : IGumpEntry
{
	private Rect m_Rect;
	private Color m_Color;
	private string m_Text;
	private TextAnchor m_Anchor;
	
	public GumpLabel(string[] _gump, string[] _strings)
	{
		m_Rect = new Rect(Convert.ToInt32(_gump[1]), Convert.ToInt32(_gump[2]), Convert.ToInt32(_gump[3]), Convert.ToInt32(_gump[4]));
		m_Text = _strings[Convert.ToInt32(_gump[5])];
		m_Color = Utility.CreateColorFromARGB(Convert.ToUInt32(_gump[6]) | 0xFFu << 24);
		m_Anchor = (TextAnchor)Convert.ToUInt32(_gump[7]);
	}
	
	public void OnGUI(GUIGump _Window)
	{
		GUIStyle styleLabel = new GUIStyle(GUI.skin.label);
		styleLabel.normal.textColor = m_Color;
		styleLabel.alignment = m_Anchor;
		
		GUI.Label(m_Rect, m_Text, styleLabel);
	}
}
