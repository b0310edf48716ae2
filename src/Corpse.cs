/*
 * Forwards visibility to the Model component on the same object and passes on model rebuild
 * requests when that component exists.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/Corpse")]
public class Corpse : MonoBehaviour
{
    // Component model
    private Model m_Model;

    public Corpse()
    {
    }


    public bool IsVisible
    {
        get { return m_Model.IsVisible;}
        set { m_Model.IsVisible = value;}
    }

    void Awake()
    {
        // Find model component
        m_Model = (Model)GetComponent(typeof(Model));
    }

    public void RebuildModel()
    {
        if (m_Model != null)
        {
            m_Model.RebuildModel();
        }
    }
}
