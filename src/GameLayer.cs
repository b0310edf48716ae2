/// <summary>
/// The physics layers of the level: its scenery and the units.
/// </summary>
public static class GameLayer
{
	public const int Scene = 8;
	public const int Mobile = 9;

	/// <summary>
	/// The layer mask of the given layers.
	/// </summary>
	public static int BuildMask(params int[] _Layers)
	{
		int mask = 0;
		foreach(int layer in _Layers) {
			mask |= 1 << layer;
		}
		return mask;
	}
}
