/*
 * Models a food item that falls into the arena, bounces, can be taken by a nearby empty microwave
 * and can later be flung out again. Drop and Eject swap the movement tuning (speedMax,
 * acceleration, friction) inherited from Alive. Update runs the drop state machine, then the
 * sprite shake, then recomputes isCatchable. Awake adds each item to the static allItems list and
 * OnDestroy removes it, so the list holds every live item and is what spawners scan; a Microwave
 * sets owner and deactivates the item while holding it.
 */
using System.Collections.Generic;
using UnityEngine;

internal class EdibleItem : Alive
{
    //### static ################################################
    public static List<EdibleItem> allItems = new List<EdibleItem>();

    //### enum ##################################################
    public enum CATEGORY
    {
        VEGETABLE = 0,
        UNDEFINED = 1,
        /// <summary>
        /// MEAT has the same value as UNDEFINED, so the two compare equal and a switch case on
        /// UNDEFINED also matches MEAT.
        /// </summary>
        MEAT = 1,
        STARCHY_FOOD = 2,
        CUP_NOODLE = 3,
    }

    public enum GRAB_ACTION
    {
        /// <summary>
        /// UNDEFINED matches no case in Microwave.GrabItem, so such an item is held with no timer
        /// and no explosion.
        /// </summary>
        UNDEFINED = -1,
        START_TIMER = 0,
        EXPLODE_IMMEDIATLY,
    }

    [System.NonSerialized]
    public Microwave owner;

    [System.NonSerialized]
    public float grabRange = 1;

    [System.NonSerialized]
    public bool isCatchable;

    // player can grab the item?

    public CATEGORY category = CATEGORY.UNDEFINED;

    /// <summary>
    /// Copied into the microwave countdown on a START_TIMER grab, where zero or less never starts
    /// it; Microwave.EjectItem rewrites it with the time left.
    /// </summary>
    public float explosionTime = -1;
    public int explosionDamage = 1;
    public float explosionRange = 3.5f;

    // action performed once the item is grabbed
    public GRAB_ACTION grabAction;

    // Drop from above
    public Vector2 dropDestination = Vector2.zero;
    public bool isDropping;
    private float m_dropSpeedMax = 20;
    private float m_dropAcceleration = 10;
    private float m_dropFriction = 5;
    private float m_dropYStart = 5;
    private bool m_dropIsJumping;
    /// <summary>
    /// Bounces allowed per drop; the item crosses the destination height m_dropMaxJumps + 1 times
    /// before landing.
    /// </summary>
    private int m_dropMaxJumps = 2;
    private int m_dropNbJumps = 1;

    // different drop dynamic when item is a cupnoodle
    private float m_noodleDropSpeedMax = .5f;
    private float m_noodleDropAcceleration = 20;
    private float m_noodleDropFriction = 5;

    // Eject from microwave explosion
    private float m_ejectSpeedMax = 20;
    private float m_ejectAcceleration = 1000;
    private float m_ejectFriction = 40;

    private float shakeCountdown = -1;
    private bool m_isShaking;
    private Vector3 m_shakeDir = Vector2.zero;
    private float m_shakeOscillationCountdown = -1;
    /// <summary>
    /// So short that at usual frame rates each swing lasts one frame, so the sprite alternates
    /// between moving and snapping back every frame.
    /// </summary>
    private float m_shakeOscillationDuration = 0.001f;
    private float m_shakeSpeedFactor = 2f;
    private Vector3 m_shakeSpriteStartPos;

    private Collider2D m_physicCollider;

    //## METHODS #################################################

    public override ETYPE GetEntityType()
    {
        return ETYPE.EDIBLE_ITEM;
    }

    //### public interface ######################################
    public void Consume()
    {
        Destroy(gameObject);
    }

    public void Drop(Vector2 destinationPoint)
    {
        Vector2 initialPos = Vector2.zero;
        initialPos.x = destinationPoint.x;
        initialPos.y = m_dropYStart;
        Vector3 moveVector = initialPos;
        transform.position = moveVector; // this hard set is necessary for the rigibody to be aplied no matter what
        rigibody2D.position = moveVector; // this hard set is necessary for the rigibody to be aplied no matter what

        dropDestination = destinationPoint;
        speedMax = m_dropSpeedMax;
        acceleration = m_dropAcceleration;
        friction = m_dropFriction;
        isDropping = true;
        m_dropNbJumps = 0;
        // During the fall physics contact is off and sprites draw on fg_fx; _UpdateDrop restores
        // both when the drop ends.
        m_physicCollider.enabled = false;
        foreach (SpriteRenderer sr in spritesList)
        {
            sr.sortingLayerName = "fg_fx";
        }

        // Cup noodles replace the tuning just set with a much lower top speed, so they fall
        // slowly, and _UpdateDrop shakes the camera every frame while one drops.
        if (category == CATEGORY.CUP_NOODLE)
        {
            speedMax = m_noodleDropSpeedMax;
            acceleration = m_noodleDropAcceleration;
            friction = m_noodleDropFriction;
        }
    }

    public void Eject(Vector2 position)
    {
        transform.position = position;

        // A uniformly random angle in radians becomes a unit direction; e.g. an angle of PI/2
        // gives (0, 1).
        float angle = Random.Range(0, Mathf.PI * 2);
        Vector2 mvtDir = Vector2.zero;
        mvtDir.x = Mathf.Cos(angle);
        mvtDir.y = Mathf.Sin(angle);

        acceleration = m_ejectAcceleration;
        speedMax = m_ejectSpeedMax;
        friction = m_ejectFriction;
        MoveToDirection(mvtDir);
        owner = null;
        gameObject.SetActive(true);
    }

    public void Shake(float duration)
    {
        // Only a fresh shake records the rest position and starts at half a swing, so the sprite
        // oscillates around its rest point; a call during an ongoing shake only resets the
        // remaining time, which is how the per-frame Shake(.1f) in Update keeps a catchable item
        // shaking.
        if (!m_isShaking)
        {
            SpriteRenderer spriteRenderer = spritesList[0];
            if (null != spriteRenderer)
            {
                m_shakeSpriteStartPos = spriteRenderer.transform.localPosition;
            }
            m_shakeDir = Vector2.right;
            m_shakeOscillationCountdown = m_shakeOscillationDuration / 2;
        }
        shakeCountdown = duration;
        m_isShaking = true;
    }

    //### Entity ################################################

    protected override void Awake()
    {
        base.Awake();
        allItems.Add(this);
        Collider2D[] list = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D collider in list)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("EdibleItemPhysic"))
            {
                m_physicCollider = collider;
            }
        }

        SpriteRenderer spriteRenderer = spritesList[0];
        if (null != spriteRenderer)
        {
            m_shakeSpriteStartPos = spriteRenderer.transform.localPosition;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (allItems.Contains(this))
        {
            allItems.Remove(this);
        }
    }

    //### Monobehaviour #########################################

    protected override void Update()
    {
        base.Update();
        // base.Update cannot end this method, so the pause check is repeated; while paused, drop,
        // shake and isCatchable all stay as they are.
        if (isPaused)
        {
            return;
        }

        _UpdateDrop();

        _UpdateShake();

        isCatchable = false;
        // A falling item becomes catchable only from its second bounce on (m_dropNbJumps reaching
        // 2); a landed item is always checked against the microwaves.
        if (!isDropping || (isDropping && m_dropNbJumps > 1))
        {
            List<IAtlasItem> list = new List<IAtlasItem>();
            WorldAtlas.Instance.GetByETYPE(ETYPE.MICROWAVE, ref list);
            foreach (Microwave microwave in list)
            {
                if (microwave.grabbedItem != null)
                {
                    continue;
                }
                float distSqr = (microwave.transform.position - transform.position).sqrMagnitude;
                if (distSqr < grabRange * grabRange)
                {
                    isCatchable = true;
                }
            }
        }

        if (isCatchable)
        {
            Shake(.1f);
        }
    }

    private void _UpdateShake()
    {
        Vector2 shakeVect;
        SpriteRenderer spriteRenderer = spritesList[0];
        if (m_isShaking)
        {
            shakeVect = m_shakeDir * m_shakeSpeedFactor;
            if (m_shakeOscillationCountdown > 0)
            {
                m_shakeOscillationCountdown -= Time.deltaTime;
                Vector3 spritePos = spriteRenderer.transform.position;
                spritePos.x += (shakeVect.x * Time.deltaTime);
                spritePos.y += (shakeVect.y * Time.deltaTime);
                spriteRenderer.transform.position = spritePos;
            }
            else
            {
                // When a swing ends the countdown is zero or below, so the snap lands a little
                // past the rest position; e.g. at 60 fps it goes from 0.0005 to about -0.016, an
                // offset of about 0.016 against the swing just made, before the direction flips.
                spriteRenderer.transform.localPosition = m_shakeSpriteStartPos + m_shakeSpeedFactor * m_shakeDir * (m_shakeOscillationCountdown / 2);
                m_shakeDir *= -1;
                m_shakeOscillationCountdown = m_shakeOscillationDuration;
            }
        }
        else
        {
            spriteRenderer.transform.localPosition = m_shakeSpriteStartPos;
        }

        if (m_isShaking)
        {
            // The shake ends on the first frame after the countdown reaches zero or less.
            if (shakeCountdown > 0)
            {
                shakeCountdown -= Time.deltaTime;
            }
            else
            {
                m_isShaking = false;
            }
        }
    }

    private void _UpdateDrop()
    {
        //### update drop ##################
        if (isDropping)
        {
            //use cup noodle spit for dropping camera shake effect
            if (category == CATEGORY.CUP_NOODLE) CameraManager.Instance.Shake(.1f, .05f, .1f, .7f);

            if (m_dropIsJumping)
            {
                if (Speed == Vector2.zero)
                {
                    m_dropIsJumping = false;
                }
            }
            else
            {
                MoveToDirection(Vector2.down);
                if (transform.position.y < dropDestination.y)
                {
                    //#### jumps ############
                    if (m_dropNbJumps < m_dropMaxJumps)
                    {
                        // Reverses the velocity at a fifth of its size for a small hop; with two
                        // jumps allowed, bounces happen at counts 0 and 1 and the crossing at
                        // count 2 ends the drop.
                        Speed *= -.2f;
                        MoveToDirection(Vector2.zero);
                        m_dropIsJumping = true;
                        ++m_dropNbJumps;
                    }
                    else
                    {
                        //#### end drop mode ####
                        MoveToDirection(Vector2.zero);
                        Speed = Vector2.zero;
                        // Landing turns physics contact back on and returns the sprites to the
                        // bg_objects layer.
                        m_physicCollider.enabled = true;
                        isDropping = false;
                        foreach (SpriteRenderer sr in spritesList)
                        {
                            sr.sortingLayerName = "bg_objects";
                        }
                    }
                }
            }
        }
    }
}
