// Stand-in for the Unity engine: Rigidbody and Collision (state only: nothing moves and no collision fires).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool detectCollisions = true;
	}

	/// <summary>Never created: collisions do not happen in the stand-in.</summary>
	public class Collision
	{
		public Transform transform { get { return null; } }
	}
}
