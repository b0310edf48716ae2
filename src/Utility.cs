using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers shared by every part of the game: creating objects, finding nodes, colours and
/// version numbers.
/// </summary>
public static class Utility
{
	/// <summary>
	/// A new object named _Name under _Parent (none: at the root) with one component of type T.
	/// </summary>
	public static T CreateObject<T>(Transform _Parent, string _Name) where T : Component
	{
		GameObject obj = new GameObject(_Name);
		if(_Parent != null) {
			obj.transform.parent = _Parent;
		}
		return obj.AddComponent<T>();
	}

	/// <summary>
	/// A copy of the prefab at resource path _Path, placed under _Parent at the given position and
	/// rotation; its component of type T, or null when the prefab has none.
	/// </summary>
	public static T Instantiate<T>(Transform _Parent, string _Path, Vector3 _Position, Quaternion _Rotation) where T : Component
	{
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(_Path), _Position, _Rotation);
		if(_Parent != null) {
			obj.transform.parent = _Parent;
		}
		return obj.GetComponent<T>();
	}

	/// <summary>
	/// The component T on _Transform or on its nearest parent that has one.
	/// </summary>
	public static T TransformTo<T>(Transform _Transform) where T : Component
	{
		for(Transform t = _Transform; t != null; t = t.parent) {
			T component = t.GetComponent<T>();
			if(component != null) {
				return component;
			}
		}
		return null;
	}

	/// <summary>
	/// The child of _Root at any depth named _Name, searched breadth first.
	/// </summary>
	public static Transform FindNode(Transform _Root, string _Name)
	{
		System.Collections.Generic.Queue<Transform> queue = new System.Collections.Generic.Queue<Transform>();
		queue.Enqueue(_Root);
		while(queue.Count > 0) {
			foreach(Transform child in queue.Dequeue()) {
				if(child.name == _Name) {
					return child;
				}
				queue.Enqueue(child);
			}
		}
		return null;
	}

	/// <summary>
	/// An opaque colour from channels in 0..255.
	/// </summary>
	public static Color CreateColor(int _R, int _G, int _B)
	{
		return new Color(_R / 255.0f, _G / 255.0f, _B / 255.0f, 1.0f);
	}

	public static Color CreateColorFromARGB(uint _ARGB)
	{
		return new Color(((_ARGB >> 16) & 0xFF) / 255.0f, ((_ARGB >> 8) & 0xFF) / 255.0f, (_ARGB & 0xFF) / 255.0f, ((_ARGB >> 24) & 0xFF) / 255.0f);
	}

	/// <summary>
	/// The value of a hexadecimal string, or -1 when it is not one.
	/// </summary>
	public static int HexStringToInt(string _Hex)
	{
		int value;
		if(int.TryParse(_Hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value)) {
			return value;
		}
		return -1;
	}

	/// <summary>
	/// The UV rect of the pixel rect _Pixels (from the top left) of texture _Texture.
	/// </summary>
	public static Rect GetUVByTex(Rect _Pixels, Texture _Texture)
	{
		float width = _Texture.width;
		float height = _Texture.height;
		return new Rect(_Pixels.x / width, 1.0f - (_Pixels.y + _Pixels.height) / height, _Pixels.width / width, _Pixels.height / height);
	}

	/// <summary>
	/// Compares two dotted version numbers part by part: negative when _A is older, zero when
	/// equal, positive when _A is newer. A missing part counts as 0.
	/// </summary>
	public static int CompareVersions(string _A, string _B)
	{
		string[] a = _A.Split('.');
		string[] b = _B.Split('.');
		for(int i = 0; i < Math.Max(a.Length, b.Length); ++i) {
			int x = i < a.Length ? int.Parse(a[i], CultureInfo.InvariantCulture) : 0;
			int y = i < b.Length ? int.Parse(b[i], CultureInfo.InvariantCulture) : 0;
			if(x != y) {
				return x < y ? -1 : 1;
			}
		}
		return 0;
	}
}
