/*
 * Plays another team's turn on this screen: a waiting splash covers the turn, buffered commands
 * are processed on each update, and the camera follows whichever unit is set as LastMobile.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/PlayerMirror")]
public class PlayerMirror : PlayerBase
{
    public override Mobile LastMobile
    {
        get
        {
            return base.LastMobile;
        }
        protected set
        {
            base.LastMobile = value;
            // Every non-null assignment moves the camera toward that unit.
            if (null != base.LastMobile)
            {
                Viewer.instance.BestLookAtPoint(base.LastMobile.Position);
            }
        }
    }

    public override void BeginAction()
    {
        GUISplash.Instantiate(string.Format("Waiting for {0} team movements", Name), true);
        base.BeginAction();
    }

    public override void EndAction()
    {
        GUISplash.Remove();
        base.EndAction();
    }

    public override void WakeupAction()
    {
        base.WakeupAction();

        // Unless the game is over or RevertCamera.Used is set, the camera looks at the last unit
        // and a RevertCamera action is queued; otherwise the flag is reset to false.
        if (!IsGameOver && !Action.RevertCamera.Used)
        {
            if (LastMobile != null)
            {
                Viewer.instance.BestLookAtPoint(LastMobile.Position);
            }

            ActionsPool.Push(new Action.RevertCamera());
        }
        else
        {
            Action.RevertCamera.Used = false;
        }
    }

    public override bool UpdateAction()
    {
        if (!base.UpdateAction())
        {
            return false;
        }

        // False when the base update returns false, and otherwise the inverse of
        // Command.Buffer.Process.
        return !Command.Buffer.Process(this);
    }
}
