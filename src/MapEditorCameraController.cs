/*
 * Moves the camera it is attached to with the arrow keys and switches between two preset views.
 * Start puts the camera in the top view. ChangeView flips between a top-down orthographic view and
 * a perspective view, and each switch resets the position and clip settings. Update reads the
 * arrow keys every frame.
 */
using UnityEngine;

/// <summary>
/// Camera controller for editor.
/// 
/// Allows you to move the camera in the scene with the arrow keys
/// </summary>
[AddComponentMenu("Scripts/Editor/MapEditorCamera")]
public class MapEditorCameraController : MonoBehaviour
{
	
	/// <summary>
	/// Types fo camera's views.
	/// </summary>
	private enum CamView
	{
		Top,
		Free
	}
	
	public float ScrollSpeed = 15f;
	
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}
	
	private CamView currentView;
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	void Start()
	{
		currentView = CamView.Top;
		InitTopView();
	}

	void InitTopView()
	{
		transform.position = new Vector3(0, 20, 0);
		// A 90-degree turn about X points the camera straight down at the ground plane.
		transform.rotation = Quaternion.AngleAxis(90, new Vector3(1, 0, 0));
		
		transform.camera.nearClipPlane = 0.01f;
		transform.camera.farClipPlane = 300f;
		transform.camera.fieldOfView = 90f;
		transform.camera.orthographic = true;
		transform.camera.orthographicSize = 10.33885f;
		transform.camera.depth = -1;
	}

	void InitFreeView()
	{
		transform.position = new Vector3(0, 20, 0);
		// A zero-degree rotation looks horizontally along world +Z.
		transform.rotation = Quaternion.AngleAxis(0, new Vector3(1, 0, 0));
		
		transform.camera.nearClipPlane = 0.03f;
		transform.camera.farClipPlane = 600f;
		transform.camera.fieldOfView = 60f;
		transform.camera.orthographic = false;
		transform.camera.orthographicSize = 1.0f;
		transform.camera.depth = -1;
	}

	public void ChangeView()
	{
		// Each call switches to the other view and reapplies its full camera setup.
		if (currentView == CamView.Top) {
			currentView = CamView.Free;
			InitFreeView();
		} else {
			currentView = CamView.Top;
			InitTopView();
		}
		
	}
	
	
	void Update()
	{

		Vector3 camTranslate = Vector3.zero;


		if (Input.GetKey("left")) {
			// Movement scales with frame time. At 15 units per second and 60 fps, each step is
			// 0.25 units, and opposite keys held together cancel out.
			camTranslate -= Vector3.right * Time.deltaTime * ScrollSpeed;
		}
		if (Input.GetKey("right")) {
			camTranslate += Vector3.right * Time.deltaTime * ScrollSpeed;
		}
		if (Input.GetKey("up")) {
			camTranslate += Vector3.forward * Time.deltaTime * ScrollSpeed;
		}
		if (Input.GetKey("down")) {
			camTranslate -= Vector3.forward * Time.deltaTime * ScrollSpeed;
		}
		
		// Moving in world space keeps the arrows on world X and Z whatever way the camera is
		// rotated.
		transform.Translate(camTranslate, Space.World);

	}
	
	
}
