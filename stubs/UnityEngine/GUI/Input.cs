// Stand-in for the Unity engine: Input (touches, the mouse the engine emulates from the first touch, keys) and its simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Touch
	{
		internal Vector2 m_Position;
		internal Vector2 m_DeltaPosition;
		internal float m_DeltaTime;
		internal TouchPhase m_Phase;

		/// <summary>Screen pixels, y from the BOTTOM.</summary>
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_DeltaPosition; } }
		public float deltaTime { get { return m_DeltaTime; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public static class Input
	{
		/// <summary>What one frame of a simulated gesture does.</summary>
		private sealed class Step
		{
			public bool m_HasTouch;
			public TouchPhase m_Phase;
			public Vector2 m_Point;        // screen pixels from the top left
			public Vector2 m_Delta;        // from the top left too
			public string m_Key;
			public float m_KeySeconds;
			public string m_Text;
		}

		private const int DragMoves = 5;

		private static readonly Queue<Step> m_Steps = new Queue<Step>();
		private static readonly Dictionary<string, float> m_Keys = new Dictionary<string, float>();
		private static Touch[] m_Touches = new Touch[0];
		private static bool m_MouseHeld;
		private static Vector2 m_Mouse;     // from the top left; stays where the last touch was
		internal static readonly List<Event> m_Events = new List<Event>();

		public static bool multiTouchEnabled { get; set; }

		/// <summary>Screen pixels, y from the BOTTOM: the first touch, or where it last was.</summary>
		public static Vector3 mousePosition { get { return new Vector3(m_Mouse.x, Screen.height - m_Mouse.y, 0f); } }

		public static bool GetMouseButton(int _Button) { return _Button == 0 && m_MouseHeld; }

		public static int touchCount { get { return m_Touches.Length; } }

		public static Touch GetTouch(int _Index) { return m_Touches[_Index]; }

		/// <summary>By the engine's key name, e.g. "left", "a", "space".</summary>
		public static bool GetKey(string _Name) { return m_Keys.ContainsKey(_Name); }

		/// <summary>Touch down at _X,_Y (pixels from the top left) in the next frame, up in the frame after.</summary>
		public static void SimulateTap(float _X, float _Y)
		{
			Vector2 p = new Vector2(_X, _Y);
			m_Steps.Enqueue(new Step { m_HasTouch = true, m_Phase = TouchPhase.Began, m_Point = p });
			m_Steps.Enqueue(new Step { m_HasTouch = true, m_Phase = TouchPhase.Ended, m_Point = p });
		}

		/// <summary>One finger: down at the first point, DragMoves frames of moving, up at the second point.</summary>
		public static void SimulateDrag(float _X1, float _Y1, float _X2, float _Y2)
		{
			Vector2 from = new Vector2(_X1, _Y1);
			Vector2 step = new Vector2((_X2 - _X1) / DragMoves, (_Y2 - _Y1) / DragMoves);
			m_Steps.Enqueue(new Step { m_HasTouch = true, m_Phase = TouchPhase.Began, m_Point = from });
			for (int i = 1; i <= DragMoves; i++)
				m_Steps.Enqueue(new Step { m_HasTouch = true, m_Phase = TouchPhase.Moved, m_Point = from + step * i, m_Delta = step });
			m_Steps.Enqueue(new Step { m_HasTouch = true, m_Phase = TouchPhase.Ended, m_Point = new Vector2(_X2, _Y2) });
		}

		/// <summary>GetKey(_Name) is true for _Seconds of frames, from the next frame on.</summary>
		public static void SimulateKey(string _Name, float _Seconds)
		{
			m_Steps.Enqueue(new Step { m_Key = _Name, m_KeySeconds = _Seconds });
		}

		/// <summary>In the next frame: the open TouchScreenKeyboard gets _Text and is done; without one,
		/// each character goes as a KeyDown event to the focused text field.</summary>
		public static void SimulateType(string _Text)
		{
			m_Steps.Enqueue(new Step { m_Text = _Text });
		}

		/// <summary>A simulated gesture, typing or key hold is still in progress.</summary>
		public static bool Busy { get { return m_Steps.Count > 0 || m_Keys.Count > 0; } }

		internal static Vector2 mouseGUI { get { return m_Mouse; } }

		internal static void BeginFrame(float _DeltaTime)
		{
			m_Events.Clear();
			m_Touches = new Touch[0];
			foreach (string key in m_Keys.Keys.ToList())
			{
				m_Keys[key] -= _DeltaTime;
				if (m_Keys[key] <= 1e-4f)
					m_Keys.Remove(key);
			}
			if (m_Steps.Count == 0)
				return;

			Step step = m_Steps.Dequeue();
			if (step.m_Key != null)
				m_Keys[step.m_Key] = step.m_KeySeconds;
			if (step.m_Text != null)
			{
				TouchScreenKeyboard keyboard = TouchScreenKeyboard.visible;
				if (keyboard != null)
					keyboard.Finish(step.m_Text);
				else
					foreach (char c in step.m_Text)
						m_Events.Add(new Event(EventType.KeyDown, m_Mouse, c));
			}
			if (step.m_HasTouch)
			{
				m_Mouse = step.m_Point;
				m_MouseHeld = step.m_Phase != TouchPhase.Ended;
				Touch touch = new Touch();
				touch.m_Position = new Vector2(step.m_Point.x, Screen.height - step.m_Point.y);
				touch.m_DeltaPosition = new Vector2(step.m_Delta.x, -step.m_Delta.y);
				touch.m_DeltaTime = _DeltaTime;
				touch.m_Phase = step.m_Phase;
				m_Touches = new[] { touch };
				EventType type = step.m_Phase == TouchPhase.Began ? EventType.MouseDown
					: step.m_Phase == TouchPhase.Moved ? EventType.MouseDrag : EventType.MouseUp;
				m_Events.Add(new Event(type, m_Mouse, '\0'));
			}
		}

		internal static void EndFrame()
		{
			m_Events.Clear();
		}

		/// <summary>Forget all input and GUI state (for Engine.Reset).</summary>
		internal static void Reset()
		{
			m_Steps.Clear();
			m_Keys.Clear();
			m_Events.Clear();
			m_Touches = new Touch[0];
			m_MouseHeld = false;
			m_Mouse = Vector2.zero;
			TouchScreenKeyboard.Reset();
			GUI.Reset();
			GUIRecord.Reset();
		}
	}
}
