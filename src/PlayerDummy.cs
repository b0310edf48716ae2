/*
 * Plays a team that never acts: after spawning, its units lose any Animator. Each BeginAction
 * skips the base setup, shows a waiting splash and calls ChangeTurn one second later through
 * Invoke.
 */
using UnityEngine;

using Shared.Scripts.Network;
using Action;

[AddComponentMenu("Scripts/Common/PlayerDummy")]
public class PlayerDummy : PlayerManual
{
    public override void Construct(int _Team, Shared.Scripts.Network.PlayerConfig _Config)
    {
        base.Construct(_Team, _Config);

        foreach(Mobile mobile in Units) {
            Animator anim = mobile.gameObject.GetComponent<Animator>();
            if(anim != null) {
                DestroyImmediate(anim);
            }
        }
    }

    //-----------------------------------------------------------

    public override void BeginAction()
    {
        GUISplash.Instantiate("Waiting for opponent team movements", true);
        Invoke("ChangeTurn", 1.0f); // time for other animations
    }
}
