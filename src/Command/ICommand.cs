/*
 * Command that acts on a PlayerBase and reports a Boolean result.
 */
namespace Command
{
	public interface ICommand
	{
		bool Process( PlayerBase _Player );
}
}
