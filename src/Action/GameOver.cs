/*
 * Shows the win or lose screen when the battle ends. With one manual player it shows that player's
 * team result, otherwise the current player's team result. The action has no further work after
 * BeginAction.
 */
namespace Action
{
    public class GameOver : IAction
    {
        public GameOver() { /* empty */ }

        public void BeginAction()
        {
            // Approximately against 1 tests for a single manual player in the scene.
            if (UnityEngine.Mathf.Approximately(Scene.instance.ManualsQty, 1))
            {
                foreach (IPlayer player in Scene.instance.Players)
                {
                    if (player is PlayerManual)
                    {
                        if (GameConfig.BattleConfig.Players[player.Team].Result == Shared.Scripts.Network.GameResult.Win)
                            GUIGameWin.Instantiate();
                        else
                            GUIGameLose.Instantiate();

                        // Stops at the first manual player; with a count of one, no other exists.
                        break;
                    }
                }
            }
            else
            {
                // Several or no manual players: show the result for the team whose turn it is.
                int playerTeam = Scene.instance.CurrentPlayer.Team;
                if (GameConfig.BattleConfig.Players[playerTeam].Result == Shared.Scripts.Network.GameResult.Win)
                    GUIGameWin.Instantiate();
                else
                    GUIGameLose.Instantiate();
            }
        }

        public void EndAction()
        { /* empty */ }

        public void SleepAction()
        { /* empty */ }

        public void WakeupAction()
        { /* empty */ }

        public bool UpdateAction()
        {
            return true;
        }
    }
}
