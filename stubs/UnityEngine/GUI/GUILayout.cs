// Stand-in for the Unity engine: GUILayout, a one-pass sequential layout that gives each control a rect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal enum Kind { Width, Height, MinWidth, ExpandWidth }

		internal readonly Kind m_Kind;
		internal readonly float m_Value;

		internal GUILayoutOption(Kind _Kind, float _Value)
		{
			m_Kind = _Kind;
			m_Value = _Value;
		}
	}

	/// <summary>
	/// Controls go one after another in the innermost group: down a vertical group (full group width),
	/// along a horizontal one (their own width). A group's rect is in the coordinates of the
	/// area/scroll view it is in. FlexibleSpace takes no room, since nothing is laid out twice.
	/// </summary>
	public static class GUILayout
	{
		private sealed class Group
		{
			public bool m_Horizontal;
			public Rect m_Rect;
			public float m_Cursor;      // along the group
			public float m_Extent;      // across it
			public int m_Scroll = -1;   // number of the scroll view it is the content of
		}

		private static readonly List<Group> m_Groups = new List<Group>();
		private static int m_NextScroll;
		// Content size of each scroll view of a behaviour or window, from the last time it was laid out.
		private static readonly Dictionary<object, List<Vector2>> m_ScrollContent = new Dictionary<object, List<Vector2>>(ReferenceEqualityComparer.Instance);
		private static readonly object m_NoOwner = new object();

		public static GUILayoutOption Width(float _Width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, _Width); }
		public static GUILayoutOption Height(float _Height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, _Height); }
		public static GUILayoutOption MinWidth(float _MinWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, _MinWidth); }
		public static GUILayoutOption ExpandWidth(bool _Expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, _Expand ? 1f : 0f); }

		public static void BeginArea(Rect _ScreenRect)
		{
			GUI.PushClip(_ScreenRect, Vector2.zero);
			m_Groups.Add(new Group { m_Rect = new Rect(0f, 0f, _ScreenRect.width, _ScreenRect.height) });
		}

		public static void EndArea()
		{
			Pop();
			GUI.PopClip();
		}

		public static void BeginHorizontal(params GUILayoutOption[] _Options)
		{
			Group parent = Top();
			float width = parent.m_Horizontal ? 0f : parent.m_Rect.width, height = 0f;
			Size(_Options, ref width, ref height);
			Vector2 at = Next(parent);
			m_Groups.Add(new Group { m_Horizontal = true, m_Rect = new Rect(at.x, at.y, width, 0f) });
		}

		public static void EndHorizontal()
		{
			Group group = Pop();
			if (group != null)
				Advance(Top(), Math.Max(group.m_Rect.width, group.m_Cursor), group.m_Extent);
		}

		/// <summary>The position is kept inside the content as last laid out (+infinity = the end).</summary>
		public static Vector2 BeginScrollView(Vector2 _ScrollPosition, bool _AlwaysShowHorizontal, bool _AlwaysShowVertical, params GUILayoutOption[] _Options)
		{
			Rect view = Take(-1f, 0f, _Options);
			int index = m_NextScroll++;
			Vector2 content = Sizes(index)[index];
			Vector2 scroll = new Vector2(GUI.Clamp(_ScrollPosition.x, content.x - view.width), GUI.Clamp(_ScrollPosition.y, content.y - view.height));
			GUI.PushClip(view, new Vector2(-scroll.x, -scroll.y));
			m_Groups.Add(new Group { m_Rect = new Rect(0f, 0f, view.width, 0f), m_Scroll = index });
			return scroll;
		}

		public static void EndScrollView()
		{
			Group group = Pop();
			if (group != null && group.m_Scroll >= 0)
				Sizes(group.m_Scroll)[group.m_Scroll] = new Vector2(group.m_Extent, group.m_Cursor);
			GUI.PopClip();
		}

		public static void Label(string _Text, GUIStyle _Style, params GUILayoutOption[] _Options)
		{
			GUIContent content = new GUIContent(_Text);
			Vector2 size = _Style.CalcSize(content);
			GUI.Label(Take(Top().m_Horizontal ? size.x : -1f, size.y, _Options), content, _Style);
		}

		public static void Space(float _Pixels)
		{
			Top().m_Cursor += _Pixels;
		}

		public static void FlexibleSpace()
		{
		}

		/// <summary>The next rect of the innermost group; a width below 0 is the group's width.</summary>
		private static Rect Take(float _Width, float _Height, GUILayoutOption[] _Options)
		{
			Group group = Top();
			if (_Width < 0f)
				_Width = group.m_Horizontal ? 0f : group.m_Rect.width;
			Size(_Options, ref _Width, ref _Height);
			Vector2 at = Next(group);
			Advance(group, _Width, _Height);
			return new Rect(at.x, at.y, _Width, _Height);
		}

		private static void Size(GUILayoutOption[] _Options, ref float _Width, ref float _Height)
		{
			foreach (GUILayoutOption option in _Options)
			{
				if (option.m_Kind == GUILayoutOption.Kind.Width)
					_Width = option.m_Value;
				else if (option.m_Kind == GUILayoutOption.Kind.Height)
					_Height = option.m_Value;
				else if (option.m_Kind == GUILayoutOption.Kind.MinWidth)
					_Width = Math.Max(_Width, option.m_Value);
			}
		}

		private static Vector2 Next(Group _Group)
		{
			return _Group.m_Horizontal
				? new Vector2(_Group.m_Rect.x + _Group.m_Cursor, _Group.m_Rect.y)
				: new Vector2(_Group.m_Rect.x, _Group.m_Rect.y + _Group.m_Cursor);
		}

		private static void Advance(Group _Group, float _Width, float _Height)
		{
			_Group.m_Cursor += _Group.m_Horizontal ? _Width : _Height;
			_Group.m_Extent = Math.Max(_Group.m_Extent, _Group.m_Horizontal ? _Height : _Width);
		}

		/// <summary>The innermost group; outside any area the whole screen is one vertical group.</summary>
		private static Group Top()
		{
			if (m_Groups.Count == 0)
				m_Groups.Add(new Group { m_Rect = new Rect(0f, 0f, Screen.width, Screen.height) });
			return m_Groups[m_Groups.Count - 1];
		}

		private static Group Pop()
		{
			if (m_Groups.Count == 0)
				return null;
			Group group = m_Groups[m_Groups.Count - 1];
			m_Groups.RemoveAt(m_Groups.Count - 1);
			return group;
		}

		/// <summary>The content sizes of the running code's scroll views, at least _Index + 1 of them.</summary>
		private static List<Vector2> Sizes(int _Index)
		{
			object key = GUI.owner ?? m_NoOwner;
			List<Vector2> sizes;
			if (!m_ScrollContent.TryGetValue(key, out sizes))
				m_ScrollContent[key] = sizes = new List<Vector2>();
			while (sizes.Count <= _Index)
				sizes.Add(Vector2.zero);
			return sizes;
		}

		internal static void BeginCall()
		{
			m_Groups.Clear();
			m_NextScroll = 0;
		}

		internal static void Reset()
		{
			BeginCall();
			m_ScrollContent.Clear();
		}
	}
}
