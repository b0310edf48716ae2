/*
 * Plays this object's audio on any collision except with an object that resolves to the same
 * Corpse as this one.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/DropSound")]
public class DropSound : MonoBehaviour
{
    private Corpse m_Corpse;

    public DropSound()
    {
    }

    void Start()
    {
        m_Corpse = Utility.TransformTo<Corpse>(transform);
    }

    void OnCollisionEnter(Collision _collision)
    {
        if (m_Corpse != Utility.TransformTo<Corpse>(_collision.transform))
        {
            audio.Play();
        }
    }
}
