/*
 * Command that tells the player at a stored index in the scene's player list to leave the game;
 * the player passed to Process is not used.
 */
namespace Command
{
	public class DisposePlayer : ICommand
    {
		private int m_Player;

		public DisposePlayer(int _Player)
        {
			m_Player = _Player;
        }

		public bool Process(PlayerBase _Player)
        {
			Scene.instance.Players[m_Player].LeftTheGame();

			return true;
		}
    }
}
