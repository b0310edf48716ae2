//-----------------------------------------------------------------------------
public interface IGumpEntry
{
	/// <summary>
	/// OnGUI is handed the GUIGump window as its only argument.
	/// </summary>
	void OnGUI( GUIGump _Window );
}
