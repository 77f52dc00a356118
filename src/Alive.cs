/*
 * Entity with health, damage and a delayed death, blinking invincibility, knockback, a paralysis
 * shake, velocity-based movement, network position sync and sprite orientation. When not paused,
 * each Update moves the object. The local owner, or any object when the network is off, runs the
 * velocity logic, while remote copies interpolate received positions. Update then advances the
 * shake, invincibility and dying timers, and always reorients the graphics. Damage flows Hit →
 * onHitDelegate → AddLife. Reaching zero life starts a dying countdown, after which UpdateDying
 * calls Die, which fires onDieDelegate and then OnDie, which destroys the object by default.
 */
using UnityEngine;
using System.Collections.Generic;

public class Alive : Entity
{
    /// <summary>
    /// Chooses how UpdateGraphOrient turns the transform from m_orientDir; NONE leaves the
    /// transform alone.
    /// </summary>
    public enum GRAPH_ORIENT
    {
        NONE = -1,
        SPEED_TO_ROT,
        SPEED_TO_HFLIP,
        SPEED_TO_180_HFLIP,
        PLAYER

    };

    public OnDieDelegate onDieDelegate;
    public OnHitDelegate onHitDelegate;

    /// <summary>
    /// Kept within 0..lifeMax by AddLife and refilled to lifeMax by Reset.
    /// </summary>
    protected int life;

    // Sound(s)
    public AudioClip hitSound = null;

    // Dying effect
    protected ETYPE lastHitSource = ETYPE.UNDEFINED;

    protected bool isDying = false;
    protected float dyingCountdown = -1f;

    public float dyingDuration = 0.15f;

    public AudioClip dyingSound = null;

    /// <summary>
    /// Only read in UpdateDying, which keeps it at this object's position while dying when it is
    /// set.
    /// </summary>
    private GameObject m_dyingFxGameObject;
    public GameObject deathFxSpawnPoint;

    // Invincibility
    public float invincibleDuration = 0.6f;
    /// <summary>
    /// Any value above zero means invincible and makes the sprites blink.
    /// </summary>
    protected float invincibleCountdown = 0f;

    public bool isFlying = false;
    public bool isWalkingThoughtWall = false;


    // Knockbacking
    private bool m_isKnockingBack;

    private Vector3 m_knockBackDir = Vector2.zero;
    private float m_knockBackCountdown = -1f;
    /// <summary>
    /// Overwritten by each KnockBack call.
    /// </summary>
    private float m_knockBackSpeedFactor = 6.5f;

    public float knockBackFriction = 10.0f;
    public float knockBackDuration = 0.1f;
    
    // Paralysed
    public GameObject paralysisSprite;
    public AudioClip paralysisSound;
    /// <summary>
    /// Local position the paralysis shake oscillates around and returns to when paralysis ends.
    /// </summary>
    private Vector3 m_paralysisSpriteStartPos;
    private bool m_isParalysed;

    protected float paralysisCountdown = -1f;

    private Vector3 m_paralysisDir = Vector2.zero;
    /// <summary>
    /// The half-period restart puts the sprite at start plus 2 × dir × 0.0005, which is 0.001
    /// units. A frame usually lasts longer than 0.001 s, so one step of speed × deltaTime then uses
    /// up the countdown and the next frame snaps to the opposite side.
    /// </summary>
    private float m_paralysisOscillationCountdown = -1f;
    private float m_paralysisOscillationDuration = 0.001f;
    private float m_paralysisSpeedFactor = 2f;

    // Teleport
    public AudioClip teleportSound;

    // Synch
    protected float synchTime;
    /// <summary>
    /// Times of the last two received network positions; their difference is the interval
    /// SyncedMovement interpolates over.
    /// </summary>
    protected float previousSynchTime;

    protected Vector3 syncStartPosition = Vector3.zero;
    protected Vector3 syncEndPosition = Vector3.zero;

    
    

    // MANDATORY !
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public Rigidbody2D rigibody2D;
    [HideInInspector]
    public List<AIStateMachine> aiStateMachineList = new List<AIStateMachine>();

    public int lifeMax = 100;

    protected Vector2 moveDir = Vector2.zero;
    /// <summary>
    /// Last non-zero velocity outside knockback; drives graph orientation.
    /// </summary>
    protected Vector2 m_orientDir = Vector2.right;  // TORIGHT !

    public float speedMax = 2f;

    public float acceleration = 5f;
    public float friction = 5f;

    public GRAPH_ORIENT graphOrient = GRAPH_ORIENT.NONE;




    public int Life
    {
        get
        {
            return life;
        }
    }

    public Vector2 Speed
    {
        get
        {
            return rigibody2D.velocity;
        }
        set
        {
            rigibody2D.velocity = value;
        }
    }

    public Vector2 MoveDir
    {
        get
        {
            return moveDir;
        }
    }

    public Vector2 OrientDir
    {
        get
        {
            return m_orientDir;
        }
    }

    /*
     * IAtlasItem
     */
    public override ETYPE GetEntityType()
    {
        return ETYPE.ALIVE;
    }

    /*
     * METHODS
     */
    public bool IsDead()
    {
        // Life can never go below zero through AddLife, so this is true exactly when life is zero.
        return (life <= 0);
    }

    public bool IsKnockingBack()
    {
        return m_isKnockingBack;
    }

    public bool IsParalysed()
    {
        return m_isParalysed;
    }
    
    protected override void Awake()
    {
        base.Awake();

        animator = GetComponentInChildren<Animator>();

        aiStateMachineList.AddRange(GetComponents<AIStateMachine>());

        rigibody2D = GetComponent<Rigidbody2D>();

        // Default sounds are loaded from Resources only when none was assigned in the inspector.
        if (null == teleportSound)
        {
            teleportSound = Resources.Load("Sounds/enemy_teleport") as AudioClip;
        }

        if (null == hitSound)
        {
            hitSound = Resources.Load("Sounds/enemy_hit_2") as AudioClip;
        }

        if (null == paralysisSound)
        {
            paralysisSound = Resources.Load("Sounds/EnemyParalyse") as AudioClip;
        }

        if (null != paralysisSprite)
        {
            m_paralysisSpriteStartPos = paralysisSprite.transform.localPosition;
        }
    }

    protected override void Start()
    {
        base.Start();

        // Both sync times and positions start equal, so SyncedMovement sees a zero delay and holds
        // the object at its start position until two packets arrive.
        previousSynchTime = Time.time;
        synchTime = previousSynchTime;
        syncStartPosition = transform.position;
        syncEndPosition = syncStartPosition;

        if (null != animator)
            animator.enabled = true;
    }

    public override void Reset()
    {
        base.Reset();

        // Reset restores full life, clears the knockback and paralysis flags and any dying state,
        // and makes the sprites fully visible.
        life = lifeMax;

        m_isKnockingBack = false;
        m_isParalysed = false;

        isDying = false;
        invincibleCountdown = 0;

        SetAlpha(1f);
    }

    public override void Pause()
    {
        base.Pause();

        if (null != animator)
            animator.enabled = false;

        foreach(AIStateMachine aiStateMachine in aiStateMachineList)
        {
            aiStateMachine.enabled = false;
        }

        // Unpause does not restore this velocity, so movement restarts from rest.
        rigibody2D.velocity = Vector2.zero;
    }

    public override void Unpause()
    {
        base.Unpause();

        if (null != animator)
            animator.enabled = true;

        foreach (AIStateMachine aiStateMachine in aiStateMachineList)
        {
            aiStateMachine.enabled = true;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!isPaused)
        {
            // Only the NetworkView owner simulates movement; other copies follow the positions it
            // sends.
            if(Utils.IsNetworkActive)
            {
                if(GetComponent<NetworkView>().isMine)
                {
                    UpdateMove();
                }
                else
                {
                    SyncedMovement();
                }
            }
            else
            {
                UpdateMove();
            }

            UpdateParalysisShake();
            UpdateInvincible();
            UpdateDying();
        }

        UpdateGraphOrient();
    }

    public void Die(ETYPE source)
    {        
        if (onDieDelegate != null)
        {
            // Listeners run before OnDie, while the object still exists.
            onDieDelegate(this);
        }

        OnDie(source);
    }

    virtual protected void OnDie(ETYPE source)
    {
        Destroy(gameObject);
    }

    public virtual void Hit(int damage, ETYPE source)
    {
        // Damage is dropped while invincible or dead, and in that case the hit listeners are not
        // told either.
        if (IsInvinsible())
            return;

        if (IsDead())
            return;

        if(onHitDelegate != null)
        {
            onHitDelegate(this, damage, source);
        }

        AddLife(-damage, source);
    }

    public void AddLife(int toAdd, ETYPE source)
    {
        if (IsDead())
            return;

        // While invincible, healing still applies but damage does not; this also guards direct
        // calls that bypass Hit.
        if(toAdd < 0 && IsInvinsible())
            return;

        // Example with lifeMax 100: life 30 and toAdd -50 gives max(-20, 0) = 0, and life 80 and
        // toAdd +50 gives min(130, 100) = 100.
        life = Mathf.Min(Mathf.Max(life + toAdd, 0), lifeMax);

        if (toAdd < 0)
        {
            // we lost some life
            StartInvincible();
        }

        if (life == 0)
        {
            // stop ai

            foreach (AIStateMachine aiStateMachine in aiStateMachineList)
            {
                aiStateMachine.enabled = false;
            }

            // Death is delayed: UpdateDying calls Die once dyingDuration has passed, and the AI
            // stays disabled in between.
            isDying = true;
            dyingCountdown = dyingDuration;
            SoundEffectManager.Instance.PlaySound(dyingSound);
        }
        else if (toAdd < 0)
        {
            SoundEffectManager.Instance.PlaySound(hitSound);
        }

        lastHitSource = source;
    }

    public void MoveToDirection(Vector2 direction)
    {
        // A zero vector stays zero. The direction is consumed by the next UpdateMove2D and then
        // cleared, so callers must repeat it every frame to keep moving.
        moveDir = direction.normalized;
    }

    public void KnockBack(Vector2 direction, float speedFactor)
    {
        // A knockback already running is not replaced or extended.
        if (m_isKnockingBack)
            return;

        m_isKnockingBack = true;
        // The direction is not normalized, so its length scales the knockback speed.
        m_knockBackDir = direction;
        m_knockBackSpeedFactor = speedFactor;
        m_knockBackCountdown = knockBackDuration;
    }

    public void Paralyse(float duration)
    {
        // Repeated calls only restart the duration; the shake state is set up on the first call
        // only.
        if (!m_isParalysed)
        {
            if (null != paralysisSprite)
            {
                m_paralysisSpriteStartPos = paralysisSprite.transform.localPosition;
            }

            m_paralysisDir = Vector2.right;
            m_paralysisOscillationCountdown = m_paralysisOscillationDuration / 2f;
        }

        m_isParalysed = true;

        paralysisCountdown = duration;
    }

    public void Teleport(Vector2 newPosition)
    {
        transform.position = newPosition;
        
        // A running knockback is cancelled so it does not carry on from the new position.
        m_isKnockingBack = false;

        SoundEffectManager.Instance.PlaySound(teleportSound);
    }

    virtual protected void UpdateMove()
    {
        UpdateMove2D();
    }

    virtual protected void UpdateMove2D()
    {
        Vector2 speed = rigibody2D.velocity;

        if (m_isKnockingBack)
        {
            // The knockback speed is held constant for knockBackDuration, then friction brakes it.
            // The flag clears once one frame of friction exceeds the remaining speed, leaving that
            // small speed in place.
            if (m_knockBackCountdown > 0f)
            {
                m_knockBackCountdown -= Time.deltaTime;

                speed = m_knockBackDir * m_knockBackSpeedFactor;

            }
            else
            {
                float friction = knockBackFriction * Time.deltaTime;

                if (speed.sqrMagnitude > friction * friction)
                {
                    speed -= speed.normalized * friction;
                }
                else
                {
                    m_isKnockingBack = false;
                }
            }
        }
        else
        {
            if (moveDir != Vector2.zero)
            {
                // Example: acceleration 5 and deltaTime 0.02 add 0.1 per frame, so from rest
                // speedMax 2 is reached in 20 frames and then clamped.
                speed += moveDir * acceleration * Time.deltaTime;
                if (speed.sqrMagnitude > speedMax * speedMax)
                {
                    speed = speed.normalized * speedMax;
                }
            }
            else if (speed != Vector2.zero)
            {
                float friction = this.friction * Time.deltaTime;

                // Friction is taken off along the current direction; when one frame of friction is
                // larger than the speed, the speed is set to zero instead of reversing.
                if (speed.sqrMagnitude > friction * friction)
                {
                    speed -= speed.normalized * friction;
                }
                else
                {
                    speed = Vector2.zero;
                }
            }
        }

        if(m_isParalysed)
        {
            if (paralysisCountdown > 0f)
            {
                paralysisCountdown -= Time.deltaTime;

                // Paralysis freezes normal movement but lets a knockback push through.
                if (!m_isKnockingBack)
                {
                    speed = Vector2.zero;
                }
            }
            else
            {
                // The flag clears on the first frame after the countdown runs out.
                m_isParalysed = false;
            }
        }

        // Once dead, the entity stops as soon as any knockback ends.
        if (IsDead() && !IsKnockingBack())
            speed = Vector2.zero;

        rigibody2D.velocity = speed;

        UpdateOrientDir();

        // Clearing the direction here makes movement last only for frames in which MoveToDirection
        // was called.
        moveDir = Vector2.zero; // RESET ANYWAY !
    }

    protected virtual void UpdateOrientDir()
    {
        // The facing is kept during knockback so a pushed entity does not turn toward the push.
        if (rigibody2D.velocity != Vector2.zero && !IsKnockingBack())
        {
            m_orientDir = rigibody2D.velocity;
        }
    }

    private void UpdateParalysisShake()
    {
        if (IsDead())
            return;

        if (null == paralysisSprite)
            return;

        if (m_isParalysed)
        {
            Vector2 speed = m_paralysisDir * m_paralysisSpeedFactor;

            if (m_paralysisOscillationCountdown > 0)
            {
                m_paralysisOscillationCountdown -= Time.deltaTime;

                Vector3 newParalysisSpritePos = paralysisSprite.transform.position;
                newParalysisSpritePos.x += speed.x * Time.deltaTime;
                newParalysisSpritePos.y += speed.y * Time.deltaTime;

                paralysisSprite.transform.position = newParalysisSpritePos;
            }
            else
            {
                // On each half period the sprite snaps to one side of its rest position, and the
                // direction flips for the next swing.
                paralysisSprite.transform.localPosition = m_paralysisSpriteStartPos + m_paralysisSpeedFactor * m_paralysisDir * m_paralysisOscillationDuration / 2f;
                m_paralysisDir *= -1f;
                m_paralysisOscillationCountdown = m_paralysisOscillationDuration;
            }
        }
        else
        {
            paralysisSprite.transform.localPosition = m_paralysisSpriteStartPos;
        }
    }

    private void StartInvincible()
    {
        invincibleCountdown = invincibleDuration;
    }

    public bool IsInvinsible()
    {
        if (Utils.IsNetworkActive)
        {
            // Remote copies never count as invincible; only the owner applies the window.
            if (!GetComponent<NetworkView>().isMine)
                return false;
        }

        return (invincibleCountdown > 0f);
    }
    
    protected float invincibleBlinkPeriode = 0.1f;

    
    private void UpdateInvincible()
    {
        if (invincibleCountdown <= 0f)
            return;

        invincibleCountdown -= Time.deltaTime;

        if (invincibleCountdown <= 0f)
        {
            invincibleCountdown = 0f;
            SetAlpha(1f);
        }
        else
        {
            // Example with duration 0.6 and period 0.1: 0.05 s in, blink is 0 and the sprite is
            // hidden; 0.15 s in, blink is 1 and it is shown. The sprite therefore starts hidden.
            int blink = Mathf.FloorToInt((invincibleDuration - invincibleCountdown) / invincibleBlinkPeriode);

            bool visible = (blink % 2 == 1);
            
            SetAlpha(visible ? 1 : 0f);
        }
    }

    private void UpdateDying()
    {
        if (!isDying)
            return;
        
        if (m_dyingFxGameObject != null)
        {
            m_dyingFxGameObject.transform.position = this.transform.position;
        }

        if (dyingCountdown > 0f)
        {
            dyingCountdown -= Time.deltaTime;
        }
        else
        {
            // Die may destroy the object; isDying is cleared afterwards so Die is not called
            // again.
            Die(lastHitSource);
            isDying = false;
        }
    }

    virtual protected void SetAlpha(float alpha)
    {        
        // spritesList comes from Entity; only the alpha of each sprite color is changed.
        foreach (SpriteRenderer sprite in spritesList)
        {
            Color newColor = sprite.color;
            newColor.a = alpha;
            sprite.color = newColor;
        }
    }

    override protected void UpdateAnims()
    {
        base.UpdateAnims();
        
        if (animator != null)
        {
            // Any non-zero velocity, however small, counts as moving.
            animator.SetBool("IsMoving", (rigibody2D.velocity.sqrMagnitude > 0f));
        }
    }
     
    protected virtual void UpdateGraphOrient()
    {
        switch (graphOrient)
        {
            case GRAPH_ORIENT.NONE:break;

            case GRAPH_ORIENT.SPEED_TO_ROT:
                {
                    float angle = Utils.GetAngleInRad(Vector2.right, m_orientDir);
                    transform.localEulerAngles = new Vector3(0f, 0f, angle * Mathf.Rad2Deg);
                }
                break;

            case GRAPH_ORIENT.SPEED_TO_HFLIP:
                {
                    // A facing x of exactly zero counts as left.
                    float factor = (m_orientDir.x > 0f) ? 1f : -1f;
                    // The scale's sign is rewritten only when it disagrees with the facing, and
                    // its magnitude is kept.
                    if (transform.localScale.x * factor < 0f)
                    {
                        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * factor, transform.localScale.y, transform.localScale.z);
                    }
                }
                break;

            case GRAPH_ORIENT.SPEED_TO_180_HFLIP:
                {
                    float factor = (m_orientDir.x > 0f) ? 1f : -1f;
                    if (transform.localScale.x * factor < 0f)
                    {
                        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * factor, transform.localScale.y, transform.localScale.z);
                    }

                    // The rotation is measured from the flipped axis instead of from the right.
                    float angle = Utils.GetAngleInRad(Vector2.right * factor, m_orientDir);
                    transform.localEulerAngles = new Vector3(0f, 0f, angle * Mathf.Rad2Deg);
                }
                break;
        }
    }

    // Synchro
    private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        Vector3 position = Vector3.zero;

        // The owner writes its position and then its squared speed. Receivers read them in the
        // same order, shifting the previous end position to the start and stamping the arrival
        // time.
        if (stream.isWriting)
        {
            position = transform.position;
            stream.Serialize(ref position);

            float magnitudeSpeed = rigibody2D.velocity.sqrMagnitude;
            stream.Serialize(ref magnitudeSpeed);

        }
        else
        {
            previousSynchTime = synchTime;
            synchTime = Time.time;
            syncStartPosition = syncEndPosition;
            
            stream.Serialize(ref position);
            syncEndPosition = position;

            float sqrMagnitudeSpeed = rigibody2D.velocity.sqrMagnitude;
            stream.Serialize(ref sqrMagnitudeSpeed);
        }
    }

    private void SyncedMovement()
    {
        // Interpolates between the last two received positions, allowing up to 50% extrapolation
        // either way; with no time between them, the last one is taken.
        float synchDelay = synchTime - previousSynchTime;
        // Example: packets at 1.0 and 1.1 and now 1.15 give lerp 0.5, the midpoint between the two
        // received positions.
        float lerp = (synchDelay > 0f) ? Mathf.Max(-0.5f, Mathf.Min(1.5f, (Time.time - synchTime) / synchDelay)) : 1f;

        transform.position = ((syncEndPosition - syncStartPosition) * lerp) + syncStartPosition;
    }
}
