/// <summary>
/// The application's fixed settings.
/// </summary>
public static class AppConfig
{
	/// <summary>
	/// The analytics key; the analytics stand-in only prints it.
	/// </summary>
	public const string FLURRY_ID = "console-player";
}
