using UnityEngine;

/// <summary>
/// The "Dead" mark over a fallen unit, drawn with the GUI until the caller destroys it.
/// </summary>
[AddComponentMenu("Scripts/Effects/DeadInfoEffect")]
public class DeadInfoEffect : MonoBehaviour
{
	/// <summary>
	/// Called when the mark is destroyed.
	/// </summary>
	public EffectsManager.Callback OnEnd = null;

	void OnGUI()
	{
		EffectsManager.DrawText(transform.position, "Dead");
	}

	void OnDestroy()
	{
		if (OnEnd != null)
			OnEnd();
	}
}
