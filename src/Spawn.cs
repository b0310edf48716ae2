/*
 * Marks a spawn point by team and serial number.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/Spawn")]
public class Spawn : MonoBehaviour
{
	public int TeamId;
	public int Serial;
}
