/// <summary>
/// The player's game options that the options window sets.
/// </summary>
public class GameOptions
{
	public static readonly GameOptions instance = new GameOptions();

	/// <summary>
	/// Moves the camera to the selected unit or the tapped point.
	/// </summary>
	public bool LookToClick { get; set; }
}
