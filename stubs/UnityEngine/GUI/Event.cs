// Stand-in for the Unity engine: Event, the GUI event that OnGUI is called for.
namespace UnityEngine
{
	public class Event
	{
		private EventType m_Type;
		// Mouse point in screen pixels from the top left, before groups and GUI.matrix.
		internal readonly Vector2 m_Screen;
		internal readonly char m_Character;

		internal Event(EventType _Type, Vector2 _Screen, char _Character)
		{
			m_Type = _Type;
			m_Screen = _Screen;
			m_Character = _Character;
		}

		/// <summary>The event being handled; null outside OnGUI.</summary>
		public static Event current { get; internal set; }

		public EventType type { get { return m_Type; } }

		/// <summary>Only the left button (the first touch) is emulated.</summary>
		public int button { get { return 0; } }

		/// <summary>In the current GUI space (groups, window and GUI.matrix undone), as in the engine.</summary>
		public Vector2 mousePosition { get { return GUI.MouseToLocal(this); } }

		public void Use()
		{
			m_Type = EventType.Used;
		}

		internal bool isMouse
		{
			get { return m_Type == EventType.MouseDown || m_Type == EventType.MouseUp || m_Type == EventType.MouseDrag; }
		}
	}
}
