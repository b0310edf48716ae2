using UnityEngine;

/// <summary>
/// Marks a node of a unit's model as one set of parts (e.g. "default", "heavy armor"): the renderers
/// under it show only while Model has this set enabled.
/// </summary>
[AddComponentMenu("Scripts/Common/ModelSet")]
public class ModelSet : MonoBehaviour
{
	public string SetName = string.Empty;
}
