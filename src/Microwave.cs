/*
 * Controls a microwave that can hold one edible item, heat it on a countdown and explode, sending
 * out an Explosion that ignores its owner. GrabItem hides the item and, by its grab action, either
 * starts the countdown or explodes at once; Update runs the countdown and calls Explode when it
 * reaches zero. EjectItem, called when another explosion hits, throws the item back out with its
 * remaining time, and Explode consumes the held item after a short delay. Skins are drawn without
 * repeats from a static list shared by all microwaves.
 */
using System.Collections.Generic;
using UnityEngine;


internal class Microwave : Alive
{
    public enum SKIN
    {
        UNDEFINED = -1,

        SKIN1 = 0,
        SKIN2 = 1,
        SKIN3 = 2,
        SKIN4 = 3,
        SKIN5 = 4,

        NBSKINS = 5,
    }

    //### static ################################################
    public static List<SKIN> skinsRandomList;

    //### attributes ############################################

    [System.NonSerialized]
    public EdibleItem grabbedItem;
    public GameObject anchorTimerText;
    public GameObject victoryPrefab;

    [System.NonSerialized]
    public MicrowaveController controller;

    public SKIN skin = SKIN.UNDEFINED;
    public List<GameObject> skinsParentList = new List<GameObject>();

    /// <summary>
    /// Seconds until Explode; zero or less means no countdown is running.
    /// </summary>
    public float explosionCountdown = -1;
    private GameObject m_victoryAnim;
    public Explosion explosionPrefab;

    public AudioClip openDoorClip;
    public AudioClip readyClip;
    public AudioClip explosionClip;
    public AudioClip heatingClip;

    /// <summary>
    /// Id returned by the sound manager for the heating sound, used to stop it on eject or
    /// explosion.
    /// </summary>
    private int m_heatingSoundId = -1;

    static Microwave ()
    {
        // Filled once; each Start removes the skin it takes, so microwaves get distinct skins
        // while entries remain.
        skinsRandomList = new List<SKIN> { SKIN.SKIN1, SKIN.SKIN2, SKIN.SKIN3, SKIN.SKIN4, SKIN.SKIN5 };
    }

    //### MonoBehaviour #################################

    public override ETYPE GetEntityType()
    {
        return ETYPE.MICROWAVE;
    }

    //### public interface ######################################

    public void GrabItem(EdibleItem item)
    {
        Debug.Log("GrabItem " + item.gameObject.name);
        grabbedItem = item;
        grabbedItem.owner = this;
        grabbedItem.gameObject.SetActive(false);
        Paralyse(.2f);
        SoundEffectManager.Instance.PlaySound(openDoorClip);

        // Apply action
        switch (grabbedItem.grabAction)
        {
            case EdibleItem.GRAB_ACTION.START_TIMER:
                // An item with explosionTime of zero or less leaves the countdown inactive, so it
                // is held without exploding.
                explosionCountdown = grabbedItem.explosionTime;
                animator.SetTrigger("TriggerLoad");
                StartCoroutine(Timer.Start(.3f, false, () =>
                {
                    // An item ejected in the meantime does not heat.
                    if (null != grabbedItem)
                    {
                        m_heatingSoundId = SoundEffectManager.Instance.PlaySound(heatingClip);
                        animator.SetTrigger("TriggerCharge");
                    }
                }));
                break;
            case EdibleItem.GRAB_ACTION.EXPLODE_IMMEDIATLY:
                Explode();
                break;
        }
    }

    public void EjectItem()
    {
        if (null == grabbedItem)
        {
            return;
        }

        Debug.Log("DropItem" + grabbedItem.gameObject.name);
        grabbedItem.Eject(this.transform.position);

        // The item keeps the time left, rounded up, for its next grab; e.g. 2.3 s left becomes 3.
        // With no time left, such as after the countdown has called Explode but before its delayed
        // blast, the item is destroyed instead.
        if (explosionCountdown > 0)
        {
            grabbedItem.explosionTime = Mathf.Ceil(explosionCountdown);
        }
        else
        {
            Destroy(grabbedItem.gameObject);
        }
        // With grabbedItem cleared, a pending Explode blast still spawns but keeps the explosion's
        // default range, damage and category.
        grabbedItem = null;
        explosionCountdown = -1;
        SoundEffectManager.Instance.StopSound(m_heatingSoundId);
    }

    public void Explode()
    {
        animator.SetTrigger("TriggerAttack");
        Paralyse(.5f);
        SoundEffectManager.Instance.StopSound(m_heatingSoundId);
        SoundEffectManager.Instance.PlaySound(readyClip);

        // The blast comes 0.3 s after the attack animation starts, and the item is read only then,
        // so its stats are those of whatever is held at that moment.
        StartCoroutine(Timer.Start(.3f, false, () =>
        {
            SoundEffectManager.Instance.PlaySound(explosionClip);
            Explosion explosion = GameObject.Instantiate(explosionPrefab);
            explosion.transform.position = this.transform.position;
            explosion.owner = this;
            if (null != grabbedItem)
            {
                explosion.maxRange = grabbedItem.explosionRange;
                explosion.damage = grabbedItem.explosionDamage;
                explosion.itemCategory = grabbedItem.category;
            }
            explosion.StartExplode();

            // consume item if any
            if (null != grabbedItem)
            {
                grabbedItem.Consume();
                grabbedItem = null;
            }
            CameraManager.Instance.Shake(1, .05f, .3f, .7f);
            animator.SetTrigger("TriggerStand");
        }));
    }

    public void PlayVictoryAnim()
    {
        animator.SetTrigger("TriggerVictory");
        m_victoryAnim = GameObject.Instantiate(victoryPrefab);
        Vector2 victoryPos = transform.position;
        // Going through Vector2 drops z, so the victory effect sits at z 0.
        m_victoryAnim.transform.position = victoryPos;
        m_victoryAnim.transform.localScale = transform.localScale;
    }

    public override void Pause()
    {
        base.Pause();
        if (null != m_victoryAnim)
        {
            m_victoryAnim.GetComponent<Animator>().enabled = false;
        }
    }

    public override void Hit(int damage, ETYPE source)
    {
        base.Hit(damage, source);
        // The freeze plays only if the microwave survives the hit, and lasts 0.8 s like the
        // paralysis.
        if (life > 0)
        {
            Paralyse(.8f);
            animator.SetTrigger("TriggerFreeze");
            StartCoroutine(Timer.Start(.8f, false, () =>
            {
                animator.SetTrigger("TriggerStand");
            }));
        }
    }

    //### Entity overrides ##############################

    protected override void UpdateAnims()
    {
    }
    protected override void Awake()
    {
        base.Awake();
        controller = GetComponent<MicrowaveController>();
    }

    protected override void Start()
    {
        base.Start();
        animator.SetTrigger("TriggerStand");
        // Random.Range with ints excludes the upper bound, so any remaining entry can be picked.
        skin = skinsRandomList[Random.Range(0, skinsRandomList.Count)];
        skinsRandomList.Remove(skin);
        _UpdateSkin();
    }

    protected override void Update()
    {
        base.Update();
        if (explosionCountdown > 0)
        {
            explosionCountdown -= Time.deltaTime;
            // Explode does not reset the countdown, so it stays at or below zero and fires only
            // once.
            if (explosionCountdown <= 0)
            {
                Explode();
            }
        }
    }

    protected override void OnDie(ETYPE source)
    {
        animator.SetTrigger("TriggerDeath");
    }

    //### private methods #######################################
    private void _UpdateSkin()
    {
        int skinIndex = ((int)skin) + 1; // +1 to skip first element 
        // For example SKIN3 gives index 3 and the string 03, so only children whose names contain
        // 03 stay active.
        string skinNumber = "0" + skinIndex;
        foreach (GameObject container in skinsParentList)
        {
            // The container's own renderer is hidden, so only the matching child shows.
            container.GetComponent<SpriteRenderer>().enabled = false;
            foreach (Transform child in container.transform)
            {
                if (child.gameObject.name.Contains(skinNumber))
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
