/// <summary>
/// The movement flags of the viewer's camera (Viewer.MovFlags): none while it stands still.
/// </summary>
public static class CameraFlags
{
	public const int NONE = 0;
}
