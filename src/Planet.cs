/*
 * Runs the planet screen for picking a battle location. The player drags the globe to spin it, and
 * it keeps spinning with decaying inertia after release. Each visible level gets a marker on the
 * surface: the first click on a marker selects that level and a second click on it loads it.
 * Setting Enable starts a fade. On fade-in, Update turns the globe so the selected location faces
 * the camera, and on fade-out it returns the globe to its starting rotation. OnGUI handles input
 * only in the Enable state, which Update sets once a fade has settled.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Common/Planet")]
public class Planet : MonoBehaviour
{
	/// <summary>
	/// Update moves the state from FadeIn to Enable or from FadeOut to Disable. OnGUI handles drag
	/// input only in Enable.
	/// </summary>
	enum State
	{
		Disable,
		FadeIn,
		Enable,
		FadeOut,
	}
	
	public Transform m_Planet;
	public GUISkin m_Skin;
	/// <summary>
	/// Vector from the planet centre to the last point hit by the pointer. Each drag step rotates
	/// the globe from this vector to the new one.
	/// </summary>
	Vector3 m_Direction;
	Vector3 m_RotAxis;
	/// <summary>
	/// Signed spin rate in degrees per second, about m_RotAxis. Drag input sets it, and the fade
	/// spring in Update builds it up.
	/// </summary>
	float m_RotSpeed;
	/// <summary>
	/// True while a press that started on the globe is being dragged. It clears on release or when
	/// the pointer leaves the globe.
	/// </summary>
	bool  m_Touch;
	bool  m_Enable;
	/// <summary>
	/// Rotation captured in Start, which fade-out returns the globe to.
	/// </summary>
	Quaternion  m_BeginRot;
	Quaternion  m_TargetRot;
	Smoother m_Smoother = new Smoother();
	/// <summary>
	/// Play time of the "planet" animation saved at fade-in, so that fade-out resumes the animation
	/// from the same point.
	/// </summary>
	float m_AnimPhase;
	State m_State;
	/// <summary>
	/// Time.time when the last fade began, used by Update to hold the fade state for at least one
	/// second.
	/// </summary>
	float m_Time;
	
	public bool Enable
	{
		get { return m_Enable; }
		set
		{
			m_Smoother.Enable = value;
			
			// Only an off-to-on change starts a fade-in. Setting the same value again changes
			// nothing but the Smoother.
			if(!m_Enable && value) // FadeIn
			{
				m_State = State.FadeIn;
				m_RotSpeed = 0.0f;
				m_Time = Time.time;
				
				AnimationState _AnimationState = m_Planet.animation["planet"];
				
				if(null != _AnimationState)
				{
					m_AnimPhase = _AnimationState.time;
					m_Planet.animation.Stop();
				}
			}
			
			// Fade-out aims the spring in Update back at m_BeginRot. It also restarts the "planet"
			// animation at the phase saved when the fade-in stopped it.
			if(m_Enable && !value) // FadeOut
			{
				m_State = State.FadeOut;
				m_RotSpeed = 0.0f;
				m_TargetRot = m_BeginRot;
				m_Time = Time.time;
				
				AnimationState _AnimationState = m_Planet.animation["planet"];
				
				if(null != _AnimationState)
				{
					m_Planet.animation.Play();
					_AnimationState.time = m_AnimPhase;
				}
			}
			
			m_Enable = value;
		}
	}

	void Start()
	{
		// Rotation captured before any drag or fade, used later as the fade-out target.
		m_BeginRot = transform.rotation;
		GameConfig.BattleConfig.Level = 0;
	}
	
	void OnGUI()
	{
		// Markers and input exist only while the screen is enabled, including during fades. Drag
		// and inertia are handled only in the Enable state.
		if(!GUIManager.instance.PrepareGUI(0) || !Enable)
		{ return; }
		
		if(m_State == State.Enable)
		{
			if(Event.current.button == 0)
			{
				if(Event.current.type == EventType.MouseDown)
				{
					RaycastHit _RaycastHit;
					// Converts the GUI mouse position to screen space before casting a ray. A
					// press counts as a touch only if the ray hits a collider.
					m_Touch = Physics.Raycast(Camera.mainCamera.ScreenPointToRay(GUIUtils.ConvertGUIToScreen(Event.current.mousePosition)), out _RaycastHit);
					
					if(m_Touch)
					{
						m_Direction = _RaycastHit.point - m_Planet.position;
						m_RotSpeed = 0.0f;
					}
				}
				
				// The deltaTime check guards the division below that turns a per-frame angle into
				// a speed.
				if(Event.current.type == EventType.MouseDrag && Time.deltaTime != 0.0f && m_Touch)
				{
					RaycastHit _RaycastHit;
					
					if(Physics.Raycast(Camera.mainCamera.ScreenPointToRay(GUIUtils.ConvertGUIToScreen(Event.current.mousePosition)), out _RaycastHit))
					{
						Vector3 _Direction = _RaycastHit.point - m_Planet.position;
                        // Turns the globe by the world-space rotation between the previous and
                        // current hit vectors, so the grabbed point follows the pointer.
                        Quaternion _FromToRotation = Quaternion.FromToRotation(m_Direction, _Direction);
                        transform.rotation = _FromToRotation * transform.rotation;
						
						_FromToRotation.ToAngleAxis(out m_RotSpeed, out m_RotAxis);
						// ToAngleAxis gives 0–360 degrees, so angles above 180 become the
						// equivalent negative turn. For example, 350 becomes -10.
						m_RotSpeed = m_RotSpeed > 180.0f ? -(360.0f - m_RotSpeed) : m_RotSpeed;
						// Per-frame angle becomes degrees per second, capped from above at 300.
						// For example, 3° in 0.02 s gives 150, and 10° would give 500 but is
						// capped to 300.
						m_RotSpeed = Mathf.Min(300.0f, m_RotSpeed / Time.deltaTime);
						m_Direction = _Direction;
					}
					else
					{
						m_Touch = false;
					}
				}
				
				if(Event.current.type == EventType.MouseUp)
				{
					m_Touch = false;
				}
			}
			
			if(Event.current.type == EventType.Repaint)
			{
				// Inertia runs only for a positive speed after release, losing speed by a factor
				// of exp(-5·dt) per repaint. Otherwise the speed is halved each repaint.
				if(!m_Touch && m_RotSpeed > 0.0f)
				{
					Quaternion _FromToRotation = Quaternion.AngleAxis(m_RotSpeed * Time.deltaTime, m_RotAxis);
                    transform.rotation = _FromToRotation * transform.rotation;
					m_RotSpeed *= Mathf.Exp(-Time.deltaTime * 5.0f);
				}
				else
				{
					m_RotSpeed *= 0.5f;
				}
			}
			
		}
		
		GUIStyle style_target_1 = m_Skin.GetStyle("target_ring_1");
		GUIStyle style_target_2 = m_Skin.GetStyle("target_ring_2");
		Texture target_sprite = style_target_2.normal.background;
		
		GUIStyle style_target_label = m_Skin.GetStyle("target_label");
		
		GUIWrapper.setupScreenMatrix();
		
		for(int i = 0; i < LevelConfig.Levels.Length; i++)
		{
			if(LevelConfig.Levels[i].Hidden)
			{ continue; }
			
			Vector3 direction = GetLocationDirection(LevelConfig.Levels[i]);
			
			RaycastHit _RaycastHit;
			// Casts from 1000 units out along the location direction back toward the centre, so
			// the hit is the surface point above that location.
			if(Physics.Raycast(new Ray(m_Planet.position + direction * 1000.0f, -direction), out _RaycastHit))
			{
				Vector3 screenPoint = Camera.mainCamera.WorldToScreenPoint(_RaycastHit.point);
				
				// Draws a marker only if the point is in front of the camera and its surface faces
				// the camera, which hides markers on the far side.
				if(screenPoint.z > 0.0f && Vector3.Dot(_RaycastHit.normal, _RaycastHit.point - Camera.main.transform.position) < 0.0f)
				{
					// Screen space has its origin at the bottom, so y is flipped. The inverse GUI
					// matrix maps the point into the coordinates set by setupScreenMatrix.
					screenPoint.y = Screen.height - screenPoint.y;
					screenPoint.z = 0.0f;
					screenPoint = GUI.matrix.inverse.MultiplyPoint(screenPoint);
					
					if(GameConfig.BattleConfig.Level == i)
					{
						// Draw Selection Indicator
						GUIUtils.DrawLoader(screenPoint, style_target_1, 100.0f);
					}
					
					GUIUtils.DrawOutline(new Rect(screenPoint.x + target_sprite.width / 2, screenPoint.y - target_sprite.height / 2, 200.0f, target_sprite.height), LevelConfig.Levels[i].Name, style_target_label, Color.black, Color.white);
					// The marker is a button centred on the surface point, sized to the ring
					// texture. Its label is drawn just to the right of it.
					if(GUI.Button(new Rect(screenPoint.x - target_sprite.width / 2, screenPoint.y - target_sprite.height / 2, target_sprite.width, target_sprite.height), GUIContent.none, style_target_2))
					{
						if(GameConfig.BattleConfig.Level == i)
						{ GameManager.instance.LoadLevel(); }
						else
						{ GameConfig.BattleConfig.Level = i; }
					}
				}
			}
		}
		
		GUIUtils.DrawOutline(new Rect(10.0f, GUIWrapper.screenHeight - 10 - 50, GUIWrapper.screenWidth - 20, 50.0f), "Select location on planet Ul-Ta-Marama", m_Skin.GetStyle("message"), Color.black, Color.white);		
		
		GUIWrapper.resetScreenMatrix();
	}
	
	void Update()
	{
		m_Smoother.Update();
		
		// Move Planet
		transform.position = new Vector3(0.0f, m_Smoother.Evulate(0.0f, -0.4f), m_Smoother.Evulate(0.0f, 2.0f));
		
		// Rotate Planet
		if(m_State == State.FadeIn || m_State == State.FadeOut)
		{
			if(m_State == State.FadeIn)
			{
				// The target is re-aimed every frame so that the selected level's direction points
				// back toward the camera.
				Vector3 from = GetLocationDirection(LevelConfig.Levels[GameConfig.BattleConfig.Level]);
				Vector3 to = -Camera.mainCamera.transform.forward;
				
				m_TargetRot = Quaternion.FromToRotation(from, to) * transform.rotation;
			}
            
            // Apply AngularVelocity
			Quaternion rot = Quaternion.Inverse(transform.rotation) * m_TargetRot;
			Vector3 rot_axis = Vector3.zero;
			Single rot_angle = 0.0f;
			rot.ToAngleAxis(out rot_angle, out rot_axis);
			// Maps the 0–360 result to a signed shortest turn toward the target.
			rot_angle = rot_angle > 180.0f ? -(360.0f - rot_angle) : rot_angle;

			// Damped spring. For example, at dt 0.02 and a 90° remaining turn, speed gains 54, the
			// step is 1.08°, and speed then decays by exp(-0.2) to about 44.
			m_RotSpeed += rot_angle * Time.deltaTime * 30.0f;
			Single angle = m_RotSpeed * Time.deltaTime;
			m_RotSpeed *= Mathf.Exp(-Time.deltaTime * 10.0f);

			// Snaps to the target once within 0.1° or when the next step would overshoot. The fade
			// state ends only after it has also lasted more than one second.
			if(Mathf.Abs(rot_angle) <= 0.1f || Mathf.Abs(angle) >= Mathf.Abs(rot_angle))
			{
				transform.rotation = m_TargetRot;
				m_RotSpeed = 0.0f;
				
				if(Time.time - m_Time > 1.0f)
				{ m_State = Enable ? State.Enable : State.Disable; }
			}
			else
			{
				// Multiplies on the right because the axis came from Inverse(current)·target,
				// which is in the globe's local frame.
				transform.rotation = transform.rotation * Quaternion.AngleAxis(angle, rot_axis);
			}
		}
	}

	/// <summary>
	/// Turns the level's Coord into a world direction. It rotates forward by Coord.x about up and
	/// then by Coord.y about right, in the planet's frame. For example, (90, 0) gives the planet's
	/// right.
	/// </summary>
	private Vector3 GetLocationDirection(LevelDescr _Level)
	{
		Quaternion rot = Quaternion.AngleAxis(_Level.Coord.y, Vector3.right) * Quaternion.AngleAxis(_Level.Coord.x, Vector3.up);
		return m_Planet.TransformDirection(rot * Vector3.forward);
	}
}
