//-----------------------------------------------------------------------------
public interface ICamera 
{
	void BeginCamera();
	void EndCamera();
	void SleepCamera();
	void WakeupCamera();
	/// <summary>
	/// Unlike IAction.UpdateAction, this camera update returns no value.
	/// </summary>
	void UpdateCamera();
}
