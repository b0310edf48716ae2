/*
 * Helpers for placing and moving a camera. TR is a candidate pose, PosState describes a camera as
 * a point it looks at, a distance back from it and a rotation, and MovState holds per-channel
 * speeds plus flags for channels still moving. Interpolate moves a current PosState toward a
 * target each frame, speeding up with the remaining error and damping exponentially, and clears a
 * channel's flag once it arrives. IsLookFromPoint tests line of sight against the scene layer, and
 * GetBestPos picks the candidate pose that turns least from the main camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 
/// CameraUtils Class
/// 
/// Implementing abstract routines for cameras use.
/// 
/// </summary>
public class CameraUtils
{
    /// <summary>
    /// Bit values OR-ed into MovState.Flags; a set bit means that channel still has to reach its
    /// target.
    /// </summary>
    public enum UpdateFlags : byte
    {
        Point = 0x01,
        Distance = 0x02,
        Rotation = 0x04,
    }

    public class TR
    {
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public bool IsValid { get; set; }

        public TR()
        {
            IsValid = false;
        }

        /// <summary>
        /// IsValid keeps its default of false here too, so GetBestPos skips these poses unless
        /// _AllPos is set.
        /// </summary>
        public TR(Vector3 _Position, Quaternion _Rotation)
        {
            Position = _Position;
            Rotation = _Rotation;
        }

        public static TR[] GenerateTRs(Quaternion _World, TR _Begin, float[] _Angles)
        {
            var variations = new TR[_Angles.Length];
            for (int i = 0; i < _Angles.Length; ++i)
            {
                // Each angle turns the begin position about the origin and the begin rotation
                // about world up, then _World applies on top: angles {0, 90} yield the begin pose
                // and a copy turned 90 degrees.
                variations[i] = new TR(_World * Quaternion.AngleAxis(_Angles[i], Vector3.up) * _Begin.Position, _World * Quaternion.AngleAxis(_Angles[i], Vector3.up) * _Begin.Rotation);
            }
            return variations;
        }
    };

    public class PosState
    {
        public PosState()
        {
        }

        public PosState(Vector3 _ViewPoint, float _ViewDist, Quaternion _ViewRot)
        {
            ViewPoint = _ViewPoint;
            ViewDist = _ViewDist;
            ViewRot = _ViewRot;
        }

        public Vector3 ViewPoint { get; set; }
        public float ViewDist { get; set; }
        public Quaternion ViewRot { get; set; }

        public Vector3 position
        {
            // The camera stands ViewDist behind ViewPoint along its forward axis: ViewPoint
            // (0,0,10), identity rotation and distance 5 give (0,0,5); the setter inverts this,
            // keeping distance and rotation.
            get { return ViewPoint - ViewRot * Vector3.forward * ViewDist; }
            set { ViewPoint =  value + ViewRot * Vector3.forward * ViewDist; }
        }

        public Quaternion rotation
        {
            get { return ViewRot;}
            set { ViewRot = value; }
        }
		
        public void ToTransform(Transform _transform)
        {
            _transform.rotation = rotation;
            _transform.position = position;
        }

        public void FromTransform(Transform _transform)
        {
            // Rotation is set first because the position setter uses ViewRot to recover ViewPoint;
            // the other order would use the old rotation.
            rotation = _transform.rotation;
            position = _transform.position;
        }

        public void FromPosState(PosState _State)
        {
            ViewPoint = _State.ViewPoint;
            ViewDist = _State.ViewDist;
            ViewRot = _State.ViewRot;
        }
    };

    public class MovState
    {
        public MovState()
        {
        }

        public float PointSpeed { get; set; }
        public float RotSpeed { get; set; }
        public float DistSpeed { get; set; }
        public int Flags { get; set; }
    }

    public static bool IsLookFromPoint(Vector3 _p0, Vector3 _p1)
    {
        // A linecast that starts inside a collider does not report it, so the segment is cast both
        // ways and sight needs both to be clear.
        return  (!Physics.Linecast(_p0, _p1, GameLayer.BuildMask(GameLayer.Scene))) &&
                (!Physics.Linecast(_p1, _p0, GameLayer.BuildMask(GameLayer.Scene)));
    }

    public static void Interpolate(MovState _MoveState, PosState _CurrentPos, PosState _TargetPos, float _MoveAccel, float _MoveInertia)
    {
        // Interpolate point
        if ((_MoveState.Flags & (int)UpdateFlags.Point) != 0)
        {
            Vector3 Delta = _TargetPos.ViewPoint - _CurrentPos.ViewPoint;
            float MoveDist = Delta.magnitude;
            // Speed grows with the remaining distance, a step is taken, and the speed decays by
            // exp(-dt * inertia): distance 10, dt 0.1, accel 2 and speed 0 give speed 2 and a 0.2
            // step; it snaps once within 0.001 or when the step would overshoot.
            _MoveState.PointSpeed += MoveDist * Time.deltaTime * _MoveAccel;
            float MoveDelta = _MoveState.PointSpeed * Time.deltaTime;
            _MoveState.PointSpeed *= Mathf.Exp(-Time.deltaTime * _MoveInertia);
            if ((MoveDist <= 0.001f) || (MoveDelta >= MoveDist))
            {
                _CurrentPos.ViewPoint = _TargetPos.ViewPoint;
                _MoveState.Flags &= ~(int)UpdateFlags.Point;
            }
            else
            {
                _CurrentPos.ViewPoint += Delta.normalized * MoveDelta;
            }
        }

        // Interpolate orientation
        if ((_MoveState.Flags & (int)UpdateFlags.Rotation) != 0)
        {
            Quaternion Delta = Quaternion.Inverse(_CurrentPos.ViewRot) * _TargetPos.ViewRot;
            Vector3 axis = Vector3.zero;
            float angle = 0f;
            Delta.ToAngleAxis(out angle, out axis);
            // ToAngleAxis returns 0..360, so angles above 180 become their negative equivalent,
            // 270 turning into -90, and the turn takes the shorter way.
            angle = angle > 180 ? -(360 - angle) : angle;
            _MoveState.RotSpeed += angle * Time.deltaTime * _MoveAccel;
            float AngleDelta = _MoveState.RotSpeed * Time.deltaTime;
            _MoveState.RotSpeed *= Mathf.Exp(-Time.deltaTime * _MoveInertia);
            if ((Mathf.Abs(angle) <= 0.1f) || (Mathf.Abs(AngleDelta) >= Mathf.Abs(angle)))
            {
                _CurrentPos.ViewRot = _TargetPos.ViewRot;
                _MoveState.Flags &= ~(int)UpdateFlags.Rotation;
            }
            else
            {
                // Delta was taken as inverse(current) * target, so the step is applied on the
                // right, in the camera's local frame.
                _CurrentPos.ViewRot = _CurrentPos.ViewRot * Quaternion.AngleAxis(AngleDelta, axis);
            }
        }


        // Interpolate distance
        if ((_MoveState.Flags & (int)UpdateFlags.Distance) != 0)
        {
            float Delta = _TargetPos.ViewDist - _CurrentPos.ViewDist;
            float Dist = Mathf.Abs(Delta);
            _MoveState.DistSpeed += Dist * Time.deltaTime * _MoveAccel;
            float DistDelta = _MoveState.DistSpeed * Time.deltaTime;
            _MoveState.DistSpeed *= Mathf.Exp(-Time.deltaTime * _MoveInertia);
            if ((Dist <= 0.001f) || (DistDelta >= Dist))
            {
                _CurrentPos.ViewDist = _TargetPos.ViewDist;
                _MoveState.Flags &= ~(int)UpdateFlags.Distance;
            }
            else
            {
                // DistSpeed never goes negative, so Sign(Delta) gives the direction, moving in or
                // out.
                _CurrentPos.ViewDist += Mathf.Sign(Delta) * DistDelta;
            }
        }
    }

    /// <summary>
    /// Returns null when the list is empty or no pose qualifies; angles are compared as 0..180, and
    /// with strict less-than a tie keeps the earlier pose.
    /// </summary>
    public static TR GetBestPos(List<TR> _Views, bool _AllPos)
    {
        float OldDeltaAngle = float.PositiveInfinity;
        TR OldView = null;
        foreach (var View in _Views)
        {
            if (View.IsValid || _AllPos)
            {
                var Delta = Quaternion.Inverse(Camera.main.transform.rotation) * View.Rotation;
                var axis = Vector3.zero;
                float angle = 0f;
                Delta.ToAngleAxis(out angle, out axis);
                angle = Mathf.Abs(angle > 180 ? angle - 360 : angle);
                if (angle < OldDeltaAngle)
                {
                    OldDeltaAngle = angle;
                    OldView = View;
                }
            }
        }
        return OldView;
    }
};
