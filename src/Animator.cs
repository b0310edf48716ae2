/*
 * AnimDescr names the idle, walk, fire, ready and rest clips of one look, with a speed for each,
 * and Init sets their layers and wrap modes on an Animation. The Animator component uses its
 * current descriptor, or the default one when none is set. Each frame it estimates movement from
 * the change in position, crossfades between idle and walk, plays or stops its audio to match, and
 * at random intervals plays a rest clip. PlayAnimState plays death, ready, return or fire on
 * request and returns the clip's expected duration in seconds.
 */
using System;
using UnityEngine;

// ====================================================================
// Animation description
[Serializable]
public class AnimDescr
{
    public string IdleName;
    public float IdleSpeed = 1;

    public string WalkName;
    public float WalkSpeed = 1;

    public string FireName;
    public float FireSpeed = 1;

    public string ReadyName;
    public float ReadySpeed = 1;

    public string[] RestName;
    public float RestSpeed = 1;
        
    public AnimDescr(string _IdleName, float _IdleSpeed, string _WalkName, float _WalkSpeed, string _FireName, float _FireSpeed, string _ReadyName, float _ReadySpeed, string[] _RestName, float _RestSpeed)
    {
        IdleName = _IdleName;
        IdleSpeed = _IdleSpeed;
        WalkName = _WalkName;
        WalkSpeed = _WalkSpeed;
        FireName = _FireName;
        FireSpeed = _FireSpeed;
        ReadyName = _ReadyName;
        ReadySpeed = _ReadySpeed;
        RestName = _RestName;
        RestSpeed = _RestSpeed;
    }

    public void Init(Animation _animation)
    {
        // Idle
        var anim = _animation[IdleName];
        // The Animation indexer gives null for a clip name it lacks, so a descriptor may leave out
        // any clip and the rest is still set up.
        if (null != anim)
        {
            anim.layer = 0;
            anim.wrapMode = WrapMode.Loop;
            // (value - 0.5) / 0.5 spans -1..1, so the speed varies by up to ±20%: with IdleSpeed 1
            // and a random value of 0.75, the speed is 1 * (1 + 0.2 * 0.5) = 1.1; the random start
            // time also keeps several units from idling in step.
            anim.speed = IdleSpeed * (1 + 0.2f * ((UnityEngine.Random.value - 0.5f) / 0.5f));
            anim.normalizedTime = UnityEngine.Random.value;
        }

        // Walk
        anim = _animation[WalkName];
        if (null != anim)
        {
            anim.layer = 0;
            anim.wrapMode = WrapMode.Loop;
            anim.speed = WalkSpeed;
        }

        // Rest
        if (RestName != null)
        {
            // Rest clips sit on layer 1, above idle and walk on layer 0, and play once, so the
            // base loop shows through again when they end.
            foreach (var restname in RestName)
            {
                anim = _animation[restname];
                if (null != anim)
                {
                    anim.layer = 1;
                    anim.wrapMode = WrapMode.Once;
                    anim.speed = RestSpeed * (1 + 0.2f * ((UnityEngine.Random.value - 0.5f) / 0.5f));
                }
            }
        }

        // Fire
        anim = _animation[FireName];
        if (null != anim)
        {
            // Fire and ready share layer 2 and ClampForever holds their last frame until another
            // clip replaces them.
            anim.layer = 2;
            anim.wrapMode = WrapMode.ClampForever;
            anim.speed = FireSpeed;
        }

        // Ready
        anim = _animation[ReadyName];
        if (null != anim)
        {
            anim.layer = 2;
            anim.wrapMode = WrapMode.ClampForever;
            anim.speed = ReadySpeed;
        }
    }
}

// ====================================================================
// Animator implementation

[AddComponentMenu("Scripts/Common/Animator")]
public class Animator : MonoBehaviour
{
    #region Properties & Data

    private AnimDescr m_CurDescr = null;
    private Vector3 m_PrevPos;

    private Animation m_Animator;
    /// <summary>
    /// Used whenever m_CurDescr is null; its RestName is null, so the default look has no rest
    /// clips.
    /// </summary>
    public AnimDescr m_DefDescr = new AnimDescr("Idle", 1, "Walk", 1, "Fire", 1, "Ready", 1, null, 1);

    public string m_DeathAnimName = "Die";
    public float m_DeathAnimSpeed = 1f;

    /// <summary>
    /// Absolute Time.time at which the next rest clip is due.
    /// </summary>
    private float m_RestTime;
    /// <summary>
    /// Rest clip now playing, or empty when there is none; StopRestAnim needs it to know what to
    /// stop.
    /// </summary>
    private string m_RestAnim = String.Empty;

    #endregion

    #region Unity Specific Methods

    void Awake()
    {
        // The Animation may sit on a child object, so the search includes children.
        m_Animator = GetComponentInChildren<Animation>();
    }


    void Start()
    {
        // Store position
        m_PrevPos = transform.position;

        // Default animations
        m_DefDescr.Init(m_Animator);


        // Death gets layer 3, the highest used here, so it overrides every other clip.
        AnimationState anim = m_Animator[m_DeathAnimName];
        if (null != anim)
        {
            anim.layer = 3;
            anim.wrapMode = WrapMode.ClampForever;
            anim.speed = m_DeathAnimSpeed;
        }

        m_RestTime = GenRestTime();
    }

    void Update()
    {
        // A zero deltaTime, as when the game is paused, would divide by zero in the speed estimate
        // below, so audio is stopped and the frame skipped.
        if (Time.deltaTime == 0f)
        {
            if (audio.isPlaying)
            {
                audio.Stop();
            }
            return;
        }

        AnimDescr curDescr;
        if (m_CurDescr == null)
            curDescr = m_DefDescr;
        else
            curDescr = m_CurDescr;

        // This is squared speed, so 0.1 matches about 0.32 units per second: moving 0.01 units in
        // 0.02 s gives 0.0001 / 0.0004 = 0.25, which counts as walking.
        float speed = (transform.position - m_PrevPos).sqrMagnitude / (Time.deltaTime * Time.deltaTime);
        m_PrevPos = transform.position;
        
        if (speed < 0.1f)
        {
            // Idle
            m_Animator.CrossFade(curDescr.IdleName, 0.1f);
        }
        else
        {
            // Walk
            StopRestAnim();
            // Moving cuts off any rest clip before the walk crossfade.
            m_Animator.CrossFade(curDescr.WalkName, 0.1f);
        }

        // The AudioSource runs only while the object moves and starts over only after it has
        // stopped.
        if (speed < 0.1f)
        {
            if (audio.isPlaying)
            {
                audio.Stop();
            }
        }
        else
        {
            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }

        // Rest
        if (Time.time > m_RestTime)
        {
            // Picks a clip if the descriptor has any and always schedules the next rest time.
            PlayRestAnim();
        }
    }

    #endregion

    #region Public routines

    /// <summary>
    /// Initiate playing specified animation state
    /// </summary>
    public float PlayAnimState(AnimState _State)
    {
        // Any explicit state cancels a running rest clip first.
        StopRestAnim();

        AnimDescr curDescr;
        if (m_CurDescr == null)
            curDescr = m_DefDescr;
        else
            curDescr = m_CurDescr;

        switch (_State)
        {
            case AnimState.Death:
            {
                var anim = m_Animator[m_DeathAnimName];
                if (anim != null)
                {
                    m_Animator.Play(m_DeathAnimName);
                }
                // Duration is clip length over the configured speed: a 2 s clip at speed 0.5 gives
                // 4 s; with no death clip the result is 0.
                float timeAnim = anim != null ? anim.clip.length / m_DeathAnimSpeed : 0;
                return timeAnim;
            }

            case AnimState.Ready:
            case AnimState.Return:
            {
                var anim = m_Animator[curDescr.ReadyName];
                if (anim != null)
                {
                    if (_State == AnimState.Ready)
                    {
                        // Ready plays forward from the first frame and holds the end, while Return
                        // plays the same clip backward from its last frame once, undoing the ready
                        // pose.
                        anim.speed = Mathf.Abs(anim.speed);
                        anim.normalizedTime = 0;
                        anim.wrapMode = WrapMode.ClampForever;
                    }
                    else if (_State == AnimState.Return)
                    {
                        anim.speed = -Mathf.Abs(anim.speed);
                        anim.normalizedTime = 1;
                        anim.wrapMode = WrapMode.Once;
                    }
                    m_Animator.CrossFade(curDescr.ReadyName);
                }
                // The duration uses the descriptor's ReadySpeed, not the sign-flipped anim.speed,
                // so it is positive for both Ready and Return.
                return (anim != null) ? anim.clip.length / curDescr.ReadySpeed : 0;
            }

            case AnimState.Fire:
            {
                var anim = m_Animator[curDescr.FireName];
                if (anim != null)
                {
                    // A fire clip already playing is rewound to restart the shot instead of being
                    // called with Play again.
                    if (m_Animator.IsPlaying(curDescr.FireName))
                    {
                        anim.normalizedTime = 0;
                    }
                    else
                    {
                        m_Animator.Play(curDescr.FireName);
                    }
                }
                return (anim != null) ? anim.clip.length / curDescr.FireSpeed : 0;
            }

            default: return 0;
        }
    }

    /// <summary>
    /// Passing null returns to m_DefDescr, which Start has already initialised; a new descriptor
    /// gets its clips set up on the Animation.
    /// </summary>
    public void RebuildAnimator(AnimDescr _DefDescr)
    {
        StopRestAnim();
        
        m_CurDescr = _DefDescr;
        if (m_CurDescr != null)
        {
            m_CurDescr.Init(m_Animator);
        }
        
    }

    #endregion

    #region Private routines

    // Rest routines
    private void PlayRestAnim()
    {
        AnimDescr curDescr;
        if (m_CurDescr == null)
            curDescr = m_DefDescr;
        else
            curDescr = m_CurDescr;

        if ((curDescr.RestName != null) && (curDescr.RestName.Length != 0))
        {
            // The integer Random.Range excludes its upper bound, so every index from 0 to Length -
            // 1 can be drawn.
            m_RestAnim = curDescr.RestName[UnityEngine.Random.Range(0, curDescr.RestName.Length)];
            m_Animator.CrossFade(m_RestAnim);
        }
        m_RestTime = GenRestTime();
    }

    private void StopRestAnim()
    {
        if (m_RestAnim != String.Empty)
        {
            if (m_Animator.IsPlaying(m_RestAnim))
            {
                m_Animator.Stop(m_RestAnim);
            }
            m_RestAnim = String.Empty;
        }
    }

    private float GenRestTime()
    {
        // The next rest clip is due between 15 and 150 seconds after the current time.
        return Time.time + UnityEngine.Random.Range(15f, 150f);
    }

    #endregion

}
