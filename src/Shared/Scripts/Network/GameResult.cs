namespace Shared.Scripts.Network
{
    /// <summary>
    /// How a battle ended for one player.
    /// </summary>
    public enum GameResult
    {
        None,
        Win,
        Lose
    }
}
