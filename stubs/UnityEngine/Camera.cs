// Stand-in for the Unity engine: Camera (perspective and orthographic projection, screen y from the bottom).
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Nothing = 4
	}

	/// <summary>
	/// Looks along its transform's forward (z) axis. Screen points are pixels from the bottom left
	/// with z the distance in world units along the view direction; viewport points are 0..1 of the
	/// camera's pixel rect.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		/// <summary>Where on the screen the camera draws, normalized (0..1, y from the bottom).</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				// Objects found are alive, active in the hierarchy and in the scene (not prefab assets).
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		/// <summary>The rect in screen pixels (the normalized rect clamped to the screen).</summary>
		public Rect pixelRect
		{
			get
			{
				float x0 = Mathf.Clamp01(rect.x), x1 = Mathf.Clamp01(rect.x + rect.width);
				float y0 = Mathf.Clamp01(rect.y), y1 = Mathf.Clamp01(rect.y + rect.height);
				return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
			}
		}

		float Aspect
		{
			get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
		}

		/// <summary>Half the view's height and width at distance 1 (perspective) or in world units (orthographic).</summary>
		void HalfExtents(out float _HalfW, out float _HalfH)
		{
			_HalfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			_HalfW = _HalfH * Aspect;
		}

		public Vector3 WorldToScreenPoint(Vector3 _Position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (_Position - transform.position);
			float hw, hh;
			HalfExtents(out hw, out hh);
			float nx = v.x / hw, ny = v.y / hh;
			if (!orthographic)
			{
				nx /= v.z;
				ny /= v.z;
			}
			Rect r = pixelRect;
			return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, v.z);
		}

		/// <summary>The ray from the near plane through the screen point (its z is ignored).</summary>
		public Ray ScreenPointToRay(Vector3 _Position)
		{
			Rect r = pixelRect;
			float nx = (_Position.x - r.x) / r.width * 2f - 1f;
			float ny = (_Position.y - r.y) / r.height * 2f - 1f;
			float hw, hh;
			HalfExtents(out hw, out hh);
			Quaternion q = transform.rotation;
			if (orthographic)
				return new Ray(transform.position + q * new Vector3(nx * hw, ny * hh, nearClipPlane), q * Vector3.forward);
			Vector3 d = new Vector3(nx * hw, ny * hh, 1f);
			return new Ray(transform.position + q * (d * nearClipPlane), q * d);
		}
	}
}
