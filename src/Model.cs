using UnityEngine;

/// <summary>
/// The renderers of a unit or a corpse: shown or hidden all together, and of the parts marked by a
/// ModelSet only those of the enabled set ("default" at first).
/// </summary>
[AddComponentMenu("Scripts/Common/Model")]
public class Model : MonoBehaviour
{
	private bool m_IsVisible = true;
	private ModelSet m_CurrentSet = null;
	private Component[] m_Renderers = new Component[0];
	private Component[] m_Sets = new Component[0];

	public bool IsVisible
	{
		get { return m_IsVisible; }
		set
		{
			m_IsVisible = value;
			UpdateRenderers();
		}
	}

	/// <summary>
	/// The enabled set, null when the model has no set of that name.
	/// </summary>
	public ModelSet CurrentSet { get { return m_CurrentSet; } }

	void Awake()
	{
		RebuildModel();
		EnableSet("default");
	}

	public void EnableSet(string _SetName)
	{
		m_CurrentSet = null;
		foreach (ModelSet set in m_Sets)
		{
			if (set.SetName == _SetName)
				m_CurrentSet = set;
		}
		UpdateRenderers();
	}

	/// <summary>
	/// Takes the renderers and sets again, after parts were added or removed (e.g. a weapon).
	/// </summary>
	public void RebuildModel()
	{
		m_Renderers = GetComponentsInChildren(typeof(Renderer));
		m_Sets = GetComponentsInChildren(typeof(ModelSet));
		UpdateRenderers();
	}

	private void UpdateRenderers()
	{
		foreach (Renderer renderer in m_Renderers)
		{
			if (renderer == null)
				continue;

			ModelSet set = Utility.TransformTo<ModelSet>(renderer.transform);
			renderer.enabled = m_IsVisible && (set == null || set == m_CurrentSet);
		}
	}
}
