using UnityEngine;

/// <summary>
/// Soldiers' names for the teams that the client builds.
/// </summary>
public static class NameList
{
	private static readonly string[] MALE = { "Baker", "Carter", "Dixon", "Ellis", "Foster", "Grant", "Hayes", "Irwin", "Jensen", "Keller", "Lowe", "Morgan" };

	/// <summary>
	/// A random name for _Gender; every soldier is "Male".
	/// </summary>
	public static string RandomName(string _Gender)
	{
		return MALE[Random.Range(0, MALE.Length)];
	}
}
