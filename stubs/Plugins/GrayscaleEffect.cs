// Stand-in for the grayscale image effect on the camera: its ramp offset is kept, nothing is drawn.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
	public float rampOffset;
}
