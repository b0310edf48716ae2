namespace Shared.Scripts.Network
{
    /// <summary>
    /// Who controls a player: a person on this device, the bot, the local or the remote side of an
    /// online battle, or the tutorial's soldier and dummy.
    /// </summary>
    public enum PlayerType
    {
        Manual,
        AI,
        Host,
        Mirror,
        Tutorial,
        Dummy
    }
}
