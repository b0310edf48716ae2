/*
 * A button entry for GUIGump, built from tokens: name, x, y, width, height, caption string index,
 * reply flag (1 means reply, anything else means page), target page and button ID. A click sends
 * the reply or switches page, unless the window is already sending.
 */
using System;
using UnityEngine;


public class GumpButton : IGumpEntry
{
	private enum ButtonType
	{
		Reply,
		Page,
	};

	private ButtonType m_Type;
	private Rect m_Rect;
	private UInt32 m_ButtonId;
	private int m_Params;
	private string m_Text;
	
	public GumpButton(string[] _gump, string[] _strings)
	{
		m_Rect = new Rect(Convert.ToInt32(_gump[1]), Convert.ToInt32(_gump[2]), Convert.ToInt32(_gump[3]), Convert.ToInt32(_gump[4]));
		m_Text = _strings[Convert.ToInt32(_gump[5])];
		
		if ((Convert.ToInt32(_gump[6]) == 1))
		{
			m_Type = ButtonType.Reply;
		}
		else
		{
			m_Type = ButtonType.Page;			
		}
		m_Params = Convert.ToInt32(_gump[7]);
		m_ButtonId = Convert.ToUInt32(_gump[8]);
	}
	
	public void OnGUI(GUIGump _Window)
	{
		if (GUI.Button(m_Rect, m_Text) && !_Window.Sending)
		{
			switch (m_Type)
			{
			case ButtonType.Reply:
				// Reply
				_Window.Send(m_ButtonId);
				break;
			case ButtonType.Page:
				_Window.DisplayPage(m_Params);
				break;
			}
		}
	}
}
