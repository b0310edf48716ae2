/*
 * Orbit camera driven by a current and a target state, each holding a view point, a rotation and a
 * distance. In Move mode, LateUpdate interpolates the current state toward the target until every
 * flag bit is cleared. In Free mode, the view point and distance drift with exponentially decaying
 * velocities and spring back inside the scene bounds and the 3..15 distance range. The input
 * handlers switch to Control and edit the current state directly, and LateUpdate returns Control
 * to Free on the next frame. Drag speed stored by an input handler carries over as Free-mode
 * drift.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Common/Viewer")]
public class Viewer : MonoBehaviour
{
    public enum ChangeType
    {
        Rotate = 0,
        UpDown = 1,
    }

    /// <summary>
    /// Free drifts and springs back inside the limits, Move animates toward the target, and Control
    /// marks a frame in which input drove the camera.
    /// </summary>
    public enum StateMode
    {
        Free = 0,
        Control = 1,
        Move = 2,
    }
    
	public static Viewer instance;

	private float m_MinDistance = 3f;
	private float m_MaxDistance = 15f;
	private float m_FreeInertia = 5f;
	
	private float m_MoveAccel = 30f;
	private float m_MoveInertia = 10f;
    private StateMode m_StateMode;
    /// <summary>
    /// Move-mode interpolation drives the current state toward the target, and ToTransform writes
    /// the current state to the transform.
    /// </summary>
    private CameraUtils.PosState m_CurPosState = new CameraUtils.PosState();
    private CameraUtils.PosState m_TrgPosState = new CameraUtils.PosState();
	/// <summary>
	/// Flag bits mark the parts still animating: 1 is the view point, 2 is the distance and 4 is
	/// the rotation.
	/// </summary>
	private CameraUtils.MovState m_CurMoveState = new CameraUtils.MovState();
	
	/// <summary>
	/// Free-mode pan velocity and zoom velocity, both damped exponentially.
	/// </summary>
	private Vector3 m_MovSpeed = new Vector3();
    private float m_DstSpeed = 0f;

    private Bounds m_Bound = new Bounds();
    private bool m_Limit = true;

    void Awake()
    {
        instance = this;
    }

    public bool Limit
    {
        get
        { 
            return m_Limit;
        }

        set
        {
            m_Limit = value;
        }
    }


    public StateMode State
    {
        get
        {
            return m_StateMode;
        }
    }

    /// <summary>
    /// Returns where a running animation will end: in Move mode, each part whose flag bit is set
    /// comes from the target, and every other part comes from the current state.
    /// </summary>
    public CameraUtils.PosState PosState
    {
        get
        {
            CameraUtils.PosState PosState = new CameraUtils.PosState();

            PosState.ViewPoint = m_CurPosState.ViewPoint;
            if (m_StateMode == StateMode.Move && (m_CurMoveState.Flags & 1) != 0)
                PosState.ViewPoint = m_TrgPosState.ViewPoint;

            PosState.ViewRot = m_CurPosState.ViewRot;
            if (m_StateMode == StateMode.Move && (m_CurMoveState.Flags & 4) != 0)
                PosState.ViewRot = m_TrgPosState.ViewRot;

            PosState.ViewDist = m_CurPosState.ViewDist;
            if (m_StateMode == StateMode.Move && (m_CurMoveState.Flags & 2) != 0)
                PosState.ViewDist = m_TrgPosState.ViewDist;
            return PosState;
        }
    }

    public Bounds Bound
    {
        get
        {
            return m_Bound;
        }
    }

    public int MovFlags
    {
        get
        {
            return m_CurMoveState.Flags;
        }
    }

	/// <summary>
	/// Camera at (0,8,8) looking at the origin from about 11.31 units away.
	/// </summary>
	public static CameraUtils.TR DefaultTR
	{
		get
        {
			Vector3 pos = new Vector3(0, 8, 8);
			return new CameraUtils.TR(pos, Quaternion.LookRotation(-pos));
		}
	}

    void Start()
    {
        // The bounds start as a zero-size box at the origin, so the result contains the origin as
        // well as every renderer on this object's layer.
        Object[] objects = FindObjectsOfType(typeof(Renderer));
        foreach (Renderer obj in objects)
        {
            if (obj.gameObject.layer == gameObject.layer)
                m_Bound.Encapsulate(obj.bounds);
        }

        m_CurPosState.ViewPoint = Vector3.zero;
        m_CurPosState.ViewDist = Vector3.Distance(Vector3.zero, DefaultTR.Position);
        // Starts orbiting the origin at the default distance, turned 225 degrees about world up.
        m_CurPosState.ViewRot = Quaternion.AngleAxis(225, Vector3.up) * DefaultTR.Rotation;
        m_CurPosState.ToTransform(transform);
        m_TrgPosState.FromPosState(m_CurPosState);
	}

	void LateUpdate ()
    {
		if (m_StateMode == StateMode.Move)
        {
			if (m_CurMoveState.Flags != 0)
            {
				CameraUtils.Interpolate(m_CurMoveState, m_CurPosState, m_TrgPosState, m_MoveAccel, m_MoveInertia);
				FixViewDist();
				m_CurPosState.ToTransform(transform);
			}

			// Falls back to Free once the flags read zero, which can happen in the same frame the
			// animation finishes.
			if (m_CurMoveState.Flags == 0)
            {
				m_StateMode = StateMode.Free;
			}
		}
        else if(m_StateMode == StateMode.Free)
        {
            m_CurPosState.ViewPoint += m_MovSpeed * Time.deltaTime;
            // Damping that holds at any frame rate: with inertia 5, the speed falls to about 37
            // percent after 0.2 s.
            m_MovSpeed *= Mathf.Exp(-Time.deltaTime * m_FreeInertia);

            if (m_Limit)
            {
                Vector3 sourcePos = m_CurPosState.ViewPoint;
                // Each axis that lies outside the bounds gets a speed of ten times its overshoot
                // back toward the box. For example, 2 units past max.x gives -20.
                if (!m_Bound.Contains(sourcePos))
                {
                    Vector3 desPos = GetClosestPointInBounding(sourcePos);
                    if (sourcePos.x < m_Bound.min.x || sourcePos.x > m_Bound.max.x)
                    {
                        m_MovSpeed.x = (desPos.x - sourcePos.x) * 10f;
                    }

                    if (sourcePos.y < m_Bound.min.y || sourcePos.y > m_Bound.max.y)
                    {
                        m_MovSpeed.y = (desPos.y - sourcePos.y) * 10f;
                    }

                    if (sourcePos.z < m_Bound.min.z || sourcePos.z > m_Bound.max.z)
                    {
                        m_MovSpeed.z = (desPos.z - sourcePos.z) * 10f;
                    }
                }
            }

			FixViewDist();
			m_CurPosState.ToTransform(transform);
		}
        else if (m_StateMode == StateMode.Control)
        {
            // Control lasts only until this point, so it holds only while handlers are called
            // every frame.
            m_StateMode = StateMode.Free;
        }
    }
	
	/// <summary>
	/// Moves each candidate view onto the target and marks it valid if the point one unit above the
	/// target is visible from it. Groups are tried in order and candidates accumulate across them;
	/// the first non-null result of GetBestPos with false wins. Otherwise, GetBestPos with true
	/// chooses from all candidates.
	/// </summary>
	public void BestLookAtPoint(Vector3 _Target, params CameraUtils.TR[][] _Views)
    {
		List<CameraUtils.TR> trs = new List<CameraUtils.TR>();
		for (int i = 0; i < _Views.Length; ++i)
        {
			for (int j = 0; j < _Views[i].Length; ++j)
            {
				_Views[i][j].Position += _Target;
				_Views[i][j].IsValid = CameraUtils.IsLookFromPoint(_Target + Vector3.up, _Views[i][j].Position);
				trs.Add(_Views[i][j]);
			}

			CameraUtils.TR bestPos = CameraUtils.GetBestPos(trs, false);
			if (bestPos != null)
            {
				Move(bestPos.Position, bestPos.Rotation, false);
				return;
			}
		}

		CameraUtils.TR bestPos2 = CameraUtils.GetBestPos(trs, true);
		Move(bestPos2.Position, bestPos2.Rotation, false);
	}

	public void BestLookAtPoint(Vector3 _Point)
    {
		// The default offset at eight headings, 45 degrees apart.
		BestLookAtPoint(_Point, new CameraUtils.TR[][] { CameraUtils.TR.GenerateTRs(Quaternion.identity, DefaultTR, new float[] { 0.0f, 45.0f, 90.0f, 135.0f, 180.0f, 225.0f, 270.0f, 315.0f }) });
	}
	
	/// <summary>
	/// Animates only the rotation (bit 4). The point and distance targets are reset to their
	/// current values, and any drift is stopped.
	/// </summary>
	public void ChangeViewMode(ChangeType _ChangeType)
    {
		m_MovSpeed = Vector3.zero;
		m_DstSpeed = 0.0f;
		m_StateMode = StateMode.Move;
		m_CurMoveState.Flags |= 4;

		m_TrgPosState.ViewDist = m_CurPosState.ViewDist;
		m_TrgPosState.ViewPoint = m_CurPosState.ViewPoint;

        if (_ChangeType == ChangeType.Rotate)
        {
            m_TrgPosState.ViewRot = Quaternion.AngleAxis(90f, Vector3.up) * m_TrgPosState.ViewRot;
        }
        else if(_ChangeType == ChangeType.UpDown)
        {
            // A view within about 26 degrees of straight down counts as top-down and becomes a
            // 45-degree tilt. Any other view snaps straight down. Repeated calls therefore toggle
            // between the two.
            bool upDown = Vector3.Dot(m_TrgPosState.ViewRot * Vector3.forward, Vector3.down) > 0.9f;
            if(upDown)
            {
                m_TrgPosState.ViewRot = Quaternion.FromToRotation(m_TrgPosState.ViewRot * Vector3.forward, Vector3.down) * m_TrgPosState.ViewRot;
                m_TrgPosState.ViewRot = m_TrgPosState.ViewRot * Quaternion.AngleAxis(45, Vector3.left);
            }
            else
            {
                m_TrgPosState.ViewRot = Quaternion.FromToRotation(m_TrgPosState.ViewRot * Vector3.forward, Vector3.down) * m_TrgPosState.ViewRot;                
            }
        }

		m_CurPosState.ToTransform(transform);
	}

	/// <summary>
	/// Animates all three parts. With _Immidiate, the current state jumps to the target at once and
	/// the bits and speeds are cleared without changing the mode.
	/// </summary>
	public void Move(CameraUtils.PosState _State, bool _Immidiate)
    {
		m_MovSpeed = Vector3.zero;
		m_TrgPosState.ViewDist = _State.ViewDist;
		m_TrgPosState.ViewPoint = _State.ViewPoint;
		m_TrgPosState.ViewRot = _State.ViewRot;
		m_CurMoveState.Flags |= 7;

		if (_Immidiate)
        {
			m_CurPosState.ViewDist = m_TrgPosState.ViewDist;
			m_CurPosState.ViewPoint = m_TrgPosState.ViewPoint;
			m_CurPosState.ViewRot = m_TrgPosState.ViewRot;
			m_CurMoveState.Flags &= ~7;
			m_CurMoveState.PointSpeed = 0.0f;
			m_CurMoveState.RotSpeed = 0.0f;
			m_CurMoveState.DistSpeed = 0.0f;
		}
        else
        {
			m_StateMode = StateMode.Move;
		}

		m_CurPosState.ToTransform(transform);
	}
	
	/// <summary>
	/// _Position is where the camera should end up, so the view point is placed the current
	/// ViewDist in front of it. For example, (0,8,8) looking at the origin with ViewDist 11.31 puts
	/// the view point at the origin.
	/// </summary>
	public void Move(Vector3 _Position, Quaternion _Rotation, bool _Immidiate)
    {
		m_MovSpeed = Vector3.zero;
		m_TrgPosState.ViewDist = m_CurPosState.ViewDist;
		m_TrgPosState.ViewPoint = _Position + _Rotation * Vector3.forward * m_CurPosState.ViewDist;
		m_TrgPosState.ViewRot = _Rotation;
		m_CurMoveState.Flags |= 5;

		if (_Immidiate)
        {
			m_CurPosState.ViewPoint = m_TrgPosState.ViewPoint;
			m_CurPosState.ViewRot = m_TrgPosState.ViewRot;
			m_CurMoveState.Flags &= ~5;
			m_CurMoveState.PointSpeed = 0.0f;
			m_CurMoveState.RotSpeed = 0.0f;
		}
        else
        {
			m_StateMode = StateMode.Move;
		}

		m_CurPosState.ToTransform(transform);
	}
	
    /// <summary>
    /// Moves only the view point and keeps the rotation and distance.
    /// </summary>
    public void Look(Vector3 _Point, bool _Immidiate)
    {
		m_MovSpeed = Vector3.zero;
		m_TrgPosState.ViewDist = m_CurPosState.ViewDist;
		m_TrgPosState.ViewPoint = _Point;
		m_CurMoveState.Flags |= 1;
		
		if (_Immidiate)
        {
			m_CurPosState.ViewPoint = m_TrgPosState.ViewPoint;
			m_CurMoveState.Flags &= ~1;
			m_CurMoveState.PointSpeed = 0.0f;
		}
        else
        {
			m_StateMode = StateMode.Move;
		}

		m_CurPosState.ToTransform(transform);
	}
	
    /// <summary>
    /// Jumps to the target if an animation is running, stops all motion and clamps the distance to
    /// 3..15.
    /// </summary>
    public void Finish()
    {
		if (m_StateMode == StateMode.Move)
        {
			m_CurPosState.FromPosState(m_TrgPosState);
		}

		m_StateMode = StateMode.Free;
		m_MovSpeed = Vector3.zero;
		m_DstSpeed = 0.0f;
		
		m_CurMoveState.Flags = 0;
		m_CurMoveState.PointSpeed = 0.0f;
		m_CurMoveState.RotSpeed = 0.0f;
		m_CurMoveState.DistSpeed = 0.0f;

		m_CurPosState.ViewDist = Mathf.Clamp(m_CurPosState.ViewDist, m_MinDistance, m_MaxDistance);
		m_CurPosState.ToTransform(transform);
	}
	
    public void StopByControl()
    {
		m_StateMode = StateMode.Control;
		m_MovSpeed = Vector3.zero;
		m_DstSpeed = 0.0f;
	}

	/// <summary>
	/// FixViewDist starts a spring back if the new distance falls outside its limits.
	/// </summary>
	public void DistByControl(float _Delta, float _DeltaTime)
    {
		m_StateMode = StateMode.Control;
		m_CurPosState.ViewDist += _Delta * _DeltaTime;
		FixViewDist();
		m_CurPosState.ToTransform(transform);
	}
	
    public bool MoveByControl(Vector2 _Delta, float _DeltaTime)
    {
		m_StateMode = StateMode.Control;

		Vector3 up = m_CurPosState.rotation * Vector3.up;
		up.y = 0.0f;
		Vector3 right = m_CurPosState.rotation * Vector3.right;
		right.y = 0.0f;
		// Screen x moves along the flattened camera right, screen y along the flattened up; both
		// are projected to the ground so tilt does not change pan speed.
		Vector3 dir = right.normalized * _Delta.x + up.normalized * _Delta.y;
		m_CurPosState.ViewPoint += dir * _DeltaTime;
		m_MovSpeed = Vector3.zero;

        // m_MovSpeed was just zeroed, so the only velocity applied here is the bounds correction.
        Vector3 sourcePos = m_CurPosState.ViewPoint;
        if (!m_Bound.Contains(sourcePos))
        {
            Vector3 desPos = GetClosestPointInBounding(sourcePos);
            if (sourcePos.x < m_Bound.min.x || sourcePos.x > m_Bound.max.x)
            {
                m_MovSpeed.x = (desPos.x - sourcePos.x) * 10f;
            }

            if (sourcePos.y < m_Bound.min.y || sourcePos.y > m_Bound.max.y)
            {
                m_MovSpeed.y = (desPos.y - sourcePos.y) * 10f;
            }

            if (sourcePos.z < m_Bound.min.z || sourcePos.z > m_Bound.max.z)
            {
                m_MovSpeed.z = (desPos.z - sourcePos.z) * 10f;
            }
        }

        m_CurPosState.ViewPoint += m_MovSpeed * _DeltaTime;
        m_MovSpeed *= Mathf.Exp(-_DeltaTime * m_FreeInertia);

        m_CurPosState.ToTransform(transform);
		return true;
	}
	
    /// <summary>
    /// Drags on the y=0 ground plane so the ground point under the finger stays under it. Nothing
    /// moves if either ray misses the plane.
    /// </summary>
    public bool MoveByControl(Vector3 _Pos, Vector3 _Delta, float _DeltaTime)
    {
		m_StateMode = StateMode.Control;

		Ray rayS = camera.ScreenPointToRay(_Pos);
		Ray rayD = camera.ScreenPointToRay(_Pos + _Delta);
		Plane plane = new Plane(Vector3.up, 0.0f);
		
        float distS = 0.0f;
		float distD = 0.0f;
		if (plane.Raycast(rayS, out distS) && plane.Raycast(rayD, out distD))
        {
			Vector3 pointS = rayS.GetPoint(distS);
			Vector3 pointD = rayD.GetPoint(distD);
			Vector3 delta = pointS - pointD;

			m_CurPosState.ViewPoint += delta;
			m_CurPosState.ToTransform(transform);
			
			// The drag speed is kept for Free drift after release and capped at 30 units/s (900 is
			// 30 squared).
			if (_DeltaTime > 0.0f)
            {
				m_MovSpeed = delta / _DeltaTime;
				if (m_MovSpeed.sqrMagnitude > 900.0f)
                {
					m_MovSpeed = m_MovSpeed.normalized * 30.0f;
				}
			}
		}

		return true;
	}

    /// <summary>
    /// Each finger that moved turns and zooms the view around the other finger's ground point.
    /// </summary>
    public bool RotateAndZoomByControl(Touch _t0, Touch _t1)
    {
		m_StateMode = StateMode.Control;

        bool rot = false;
        if(_t0.phase == TouchPhase.Moved)
        {
            rot |= RotateByControl(_t1, _t0);
        }
        if(_t1.phase == TouchPhase.Moved)
        {
            rot |= RotateByControl(_t0, _t1);
        }

        return rot;
    }

    /// <summary>
    /// _s is the pivot finger and _d is the moving finger. pointDS is where _d was one delta
    /// earlier.
    /// </summary>
    private bool RotateByControl(Touch _s, Touch _d)
    { 
		Ray rayS = camera.ScreenPointToRay(_s.position);
		Ray rayDS = camera.ScreenPointToRay(_d.position - _d.deltaPosition);
		Ray rayD = camera.ScreenPointToRay(_d.position);
		Plane plane = new Plane(Vector3.up, 0.0f);
		
		float distS = 0.0f, distDS = 0.0f, distD = 0.0f;
		if (plane.Raycast(rayS, out distS) && plane.Raycast(rayDS, out distDS) && plane.Raycast(rayD, out distD))
        {
			Vector3 pointS = rayS.GetPoint(distS);
			Vector3 pointDS = rayDS.GetPoint(distDS);
			Vector3 pointD = rayD.GetPoint(distD);
			
			Vector3 dirF = pointDS - pointS;
			Vector3 dirT = pointD - pointDS;
			Vector3 dirD = pointD - pointS;
			
			float lenF = dirF.magnitude;
			dirF = dirF / lenF;
			float lenT = dirT.magnitude;
			dirT = dirT / lenT;
			float lenD = dirD.magnitude;
			dirD = dirD / lenD;
			
			// Maps the current pivot-to-finger direction onto the previous one. Turning the camera
			// by this about the pivot makes the ground follow the finger.
			Quaternion rot = Quaternion.FromToRotation(dirD, dirF);
			
			m_CurPosState.ViewPoint = rot * (m_CurPosState.ViewPoint - pointS) + pointS;
			m_CurPosState.ViewRot = rot * m_CurPosState.ViewRot;
			
			Vector3 cameraPos = m_CurPosState.position;
			float dist1 = (cameraPos - pointS).magnitude;
			// Pinch zoom moves the camera along the pivot ray by dist1*(lenD/lenF - 1). For
			// example, at distance 10, fingers spreading 10% move it 1 unit toward the pivot.
			float distTo = dist1 * lenD / lenF;
			cameraPos += (distTo - dist1) * rayS.direction;
			Ray ray = new Ray(cameraPos, m_CurPosState.ViewRot * Vector3.forward);
			// The view point is re-found where the forward ray meets the plane at the old view
			// point's height, and the distance is recomputed from it. If the ray misses that
			// plane, only the camera position is set.
			Plane plane2 = new Plane(Vector3.up, m_CurPosState.ViewPoint);
			float dist2 = 0.0f;
			if (plane2.Raycast(ray, out dist2))
            {
				m_CurPosState.ViewPoint = ray.GetPoint(dist2);
				m_CurPosState.ViewDist = Vector3.Distance(m_CurPosState.ViewPoint, cameraPos);
			}
            else
            {
				m_CurPosState.position = cameraPos;
			}
			
			m_CurPosState.ToTransform(transform);
			// Keeps the target rotation in step so that a later rotation animation starts from
			// here.
			m_TrgPosState.ViewRot = m_CurPosState.ViewRot;
		}

		return true;
	}
	
    /// <summary>
    /// Clamps each axis into the bounds.
    /// </summary>
    private Vector3 GetClosestPointInBounding(Vector3 _point)
    {
		Vector3 pt = _point;
		pt = Vector3.Min(m_Bound.max, pt);
		pt = Vector3.Max(m_Bound.min, pt);
		return pt;
	}

    /// <summary>
    /// Distance spring: applies and damps m_DstSpeed, and outside 3..15 sets the speed to ten times
    /// the overshoot. For example, a distance of 17 gives -20.
    /// </summary>
    private void FixViewDist()
    {
		m_CurPosState.ViewDist += m_DstSpeed * Time.deltaTime;
		m_DstSpeed *= Mathf.Exp(-Time.deltaTime * m_FreeInertia);
		
		if (m_CurPosState.ViewDist < m_MinDistance || m_CurPosState.ViewDist > m_MaxDistance)
        {
			float fixDist = Mathf.Clamp(m_CurPosState.ViewDist, m_MinDistance, m_MaxDistance);
			m_DstSpeed = (fixDist - m_CurPosState.ViewDist) * 10.0f;
		}
	}
}
