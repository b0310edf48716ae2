// The console start that plays the engine player's part: the `world` command's text, the main
// camera and each object with a renderer or collider.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace ConsolePlayer
{
	public static class WorldView
	{
		/// <summary>
		/// One line for the main camera (and any other camera on), then one for each object with a renderer or collider: its
		/// path, world position, its point on the screen in tap coordinates (pixels from the top
		/// left; "behind" when it is behind the camera), "hidden" when it has renderers and none is
		/// shown, and for a unit its team, name, HP and AP.
		/// </summary>
		public static string Describe()
		{
			StringBuilder text = new StringBuilder();
			Camera camera = Camera.main;
			if(camera == null) {
				text.Append("camera: none\n");
			} else {
				DescribeCamera(text, camera);
			}
			// The other cameras on (the AI debug view's).
			foreach(Object o in Object.FindObjectsOfType(typeof(Camera))) {
				Camera other = (Camera)o;
				if(other != camera && other.enabled) {
					DescribeCamera(text, other);
				}
			}

			List<GameObject> objects = new List<GameObject>();
			foreach(Object o in Object.FindObjectsOfType(typeof(Renderer))) {
				Add(objects, ((Component)o).gameObject);
			}
			foreach(Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Add(objects, ((Component)o).gameObject);
			}

			foreach(GameObject obj in objects) {
				text.Append(Path(obj.transform));
				text.Append(" at ").Append(Format(obj.transform.position));
				if(camera != null) {
					Vector3 point = camera.WorldToScreenPoint(obj.transform.position);
					if(point.z <= 0) {
						text.Append(" screen behind");
					} else {
						text.AppendFormat(CultureInfo.InvariantCulture, " screen ({0:0}, {1:0})", point.x, Screen.height - point.y);
					}
				}
				if(IsHidden(obj)) {
					text.Append(" hidden");
				}
				Mobile mobile = obj.GetComponent<Mobile>();
				if(mobile != null) {
					text.AppendFormat(CultureInfo.InvariantCulture, " unit team {0} \"{1}\" HP {2}/{3} AP {4}/{5}",
						mobile.TeamId, mobile.UnitName, mobile.HP, mobile.MaxHP, mobile.AP, mobile.MaxAP);
				}
				text.Append('\n');
				DescribeQuads(text, obj);
			}
			return text.ToString();
		}

		/// <summary>
		/// The quads of the object's mesh (the debug view's cells): one indented line each with its
		/// centre in the world and its colour.
		/// </summary>
		private static void DescribeQuads(StringBuilder _Text, GameObject _Object)
		{
			MeshFilter filter = _Object.GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if(mesh == null) {
				return;
			}
			Vector3[] vertices = mesh.vertices;
			int[] triangles = mesh.triangles;
			Color[] colors = mesh.colors;
			for(int i = 0; i + 5 < triangles.Length; i += 6) {
				int a = triangles[i];
				if(triangles[i + 1] != a + 1 || triangles[i + 2] != a + 2 || triangles[i + 3] != a
					|| triangles[i + 4] != a + 2 || triangles[i + 5] != a + 3 || a + 3 >= vertices.Length) {
					continue;
				}
				Vector3 centre = _Object.transform.TransformPoint((vertices[a] + vertices[a + 1] + vertices[a + 2] + vertices[a + 3]) * 0.25f);
				_Text.Append("  quad at ").Append(Format(centre));
				if(a < colors.Length) {
					Color c = colors[a];
					_Text.AppendFormat(CultureInfo.InvariantCulture, " colour ({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);
				}
				_Text.Append('\n');
			}
		}

		private static void DescribeCamera(StringBuilder _Text, Camera _Camera)
		{
			_Text.AppendFormat(CultureInfo.InvariantCulture, "camera {0} at {1} looking {2}",
				_Camera.name, Format(_Camera.transform.position), Format(_Camera.transform.forward));
			if(_Camera.orthographic) {
				_Text.Append(" orthographic");
			}
			if(_Camera.cullingMask == 0) {
				_Text.Append(" draws nothing");
			}
			_Text.Append('\n');
		}

		private static void Add(List<GameObject> _Objects, GameObject _Object)
		{
			if(!_Objects.Contains(_Object)) {
				_Objects.Add(_Object);
			}
		}

		/// <summary>
		/// True when the object or its children have renderers and none of them is shown.
		/// </summary>
		private static bool IsHidden(GameObject _Object)
		{
			Component[] renderers = _Object.GetComponentsInChildren(typeof(Renderer));
			if(renderers.Length == 0) {
				return false;
			}
			foreach(Renderer renderer in renderers) {
				if(renderer.enabled) {
					return false;
				}
			}
			return true;
		}

		private static string Path(Transform _Transform)
		{
			string path = _Transform.name;
			for(Transform t = _Transform.parent; t != null; t = t.parent) {
				path = t.name + "/" + path;
			}
			return path;
		}

		private static string Format(Vector3 _V)
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", _V.x, _V.y, _V.z);
		}
	}
}
