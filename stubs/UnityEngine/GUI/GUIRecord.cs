// Stand-in for the Unity engine: the GUI event loop of a frame (GUIRecord.RunGUI) and the record of what was drawn (for the Player's `screen`).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class GUIRecord
	{
		private sealed class Item
		{
			public int m_Indent;
			public string m_Kind;
			public Rect m_Rect;
			public string m_Text;
			public string m_Image;
			public string m_Style;
			public string m_Value;
		}

		private static List<Item> m_Items = new List<Item>();   // being recorded
		private static List<Item> m_Last = new List<Item>();    // of the last frame's Repaint
		private static Dictionary<MonoBehaviour, int> m_Depths = new Dictionary<MonoBehaviour, int>(ReferenceEqualityComparer.Instance);

		/// <summary>
		/// One line per window, label, box, button, text field, toggle, slider and texture drawn in the
		/// last frame, in drawing order (back to front): kind, screen rect [x,y,w,h] in pixels from the
		/// top left, "text", image=texture name, style=style name, value=... (toggle on/off, slider
		/// value, text field focused). A window's controls follow it, indented. Runs of the same label
		/// a few pixels apart (outlined or shadowed text) are one line: the last one drawn. The open
		/// on-screen keyboard is the last line.
		/// </summary>
		public static string Describe()
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < m_Last.Count; i++)
			{
				int first = i;
				while (i + 1 < m_Last.Count && Repeats(m_Last[first], m_Last[i + 1]))
					i++;
				Item item = m_Last[i];
				text.Append(' ', 2 * item.m_Indent).Append(item.m_Kind).Append("  [")
					.Append(GUI.Number(item.m_Rect.x)).Append(',').Append(GUI.Number(item.m_Rect.y)).Append(',')
					.Append(GUI.Number(item.m_Rect.width)).Append(',').Append(GUI.Number(item.m_Rect.height)).Append(']');
				if (!string.IsNullOrEmpty(item.m_Text))
					text.Append("  \"").Append(item.m_Text.Replace("\n", "\\n")).Append('"');
				if (item.m_Image != null)
					text.Append("  image=").Append(item.m_Image);
				if (!string.IsNullOrEmpty(item.m_Style))
					text.Append("  style=").Append(item.m_Style);
				if (item.m_Value != null)
					text.Append("  value=").Append(item.m_Value);
				text.Append('\n');
			}
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.visible;
			if (keyboard != null)
				text.Append(keyboard.Describe()).Append('\n');
			return text.ToString();
		}

		/// <summary>_B is the same label as _A, drawn again within 12 pixels (outline and shadow passes).</summary>
		private static bool Repeats(Item _A, Item _B)
		{
			return _A.m_Kind == "label" && _B.m_Kind == "label" && _A.m_Indent == _B.m_Indent
				&& _A.m_Text == _B.m_Text && _A.m_Image == _B.m_Image && _A.m_Style == _B.m_Style
				&& _A.m_Rect.width == _B.m_Rect.width && _A.m_Rect.height == _B.m_Rect.height
				&& Math.Abs(_A.m_Rect.x - _B.m_Rect.x) <= 12f && Math.Abs(_A.m_Rect.y - _B.m_Rect.y) <= 12f;
		}

		internal static void Add(int _Indent, string _Kind, Rect _Rect, GUIContent _Content, GUIStyle _Style, string _Value)
		{
			m_Items.Add(new Item
			{
				m_Indent = _Indent,
				m_Kind = _Kind,
				m_Rect = _Rect,
				m_Text = _Content != null ? _Content.text : null,
				m_Image = _Content != null && _Content.image != null ? _Content.image.name ?? string.Empty : null,
				m_Style = _Style != null ? _Style.name : null,
				m_Value = _Value,
			});
		}

		/// <summary>
		/// The GUI part of a frame: the events Layout, then the input events of the frame
		/// (MouseDown/MouseDrag/MouseUp/KeyDown), then Repaint. For each, _CallOnGUI runs every enabled
		/// behaviour with GUI state reset (matrix identity, colours white, default skin, its own depth):
		/// for Layout and Repaint back to front by GUI.depth (higher first, equal depths in list order),
		/// then all window functions; for input front to back, each OnGUI followed by the functions of the
		/// windows it showed, until the event is used.
		/// </summary>
		internal static void RunGUI(IList<MonoBehaviour> _Targets, Action<MonoBehaviour> _CallOnGUI)
		{
			List<MonoBehaviour> targets = _Targets.Where(b => !ReferenceEquals(b, null)).ToList();
			Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>(ReferenceEqualityComparer.Instance);
			foreach (MonoBehaviour behaviour in targets)
			{
				int d;
				depths[behaviour] = m_Depths.TryGetValue(behaviour, out d) ? d : 0;
			}
			m_Depths = depths;

			List<Event> events = new List<Event>();
			events.Add(new Event(EventType.Layout, Input.mouseGUI, '\0'));
			events.AddRange(Input.m_Events);
			events.Add(new Event(EventType.Repaint, Input.mouseGUI, '\0'));

			GUI.BeginFrame();
			foreach (Event e in events)
			{
				EventType type = e.type;
				bool input = type != EventType.Layout && type != EventType.Repaint;
				List<MonoBehaviour> order = targets.Select((b, i) => new { b, i })
					.OrderByDescending(x => depths[x.b]).ThenBy(x => x.i).Select(x => x.b).ToList();
				if (input)
					order.Reverse();
				if (type == EventType.Repaint)
					m_Items = new List<Item>();

				Event.current = e;
				GUI.BeginEvent();
				foreach (MonoBehaviour behaviour in order)
				{
					if (behaviour == null || !behaviour.enabled)
						continue;
					GUI.BeginCall(behaviour, depths[behaviour]);
					try
					{
						_CallOnGUI(behaviour);
					}
					catch (Exception ex)
					{
						Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
						Debug.LogError(inner.ToString());
					}
					depths[behaviour] = GUI.depth;
					if (input && e.type != EventType.Used)
						GUI.RunWindows(e, true, behaviour);
					if (input && e.type == EventType.Used)
						break;
				}
				if (!input)
					GUI.RunWindows(e, false, null);
				GUI.EndEvent(e, type);
			}
			GUI.EndFrame();
			Event.current = null;
			m_Last = m_Items;
		}

		internal static void Reset()
		{
			m_Items = new List<Item>();
			m_Last = new List<Item>();
			m_Depths.Clear();
		}
	}
}
