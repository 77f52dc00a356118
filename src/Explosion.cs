/*
 * Grows an explosion sprite from a microwave that ejects the item of, and damages, other
 * microwaves it reaches. After StartExplode, Update widens the range each frame, scales and fades
 * the sprite with it, and destroys the object at maxRange; before that it stays at zero size. The
 * creator sets owner, damage, maxRange and itemCategory before calling StartExplode.
 */
using System.Collections.Generic;
using UnityEngine;

internal class Explosion : Entity
{
    [System.NonSerialized]
    public Microwave owner;

    [System.NonSerialized]
    public EdibleItem.CATEGORY itemCategory = EdibleItem.CATEGORY.UNDEFINED;

    [System.NonSerialized]
    public int damage = 1;

    /// <summary>
    /// Set on the first frame any microwave is in range; after that the explosion hits nothing
    /// more.
    /// </summary>
    [System.NonSerialized]
    public bool hasHitTarget;

    public float propagationSpeed = 1;
    public float maxRange = 2;


    public Color colorMeat = Color.white;
    public Color colorVegetables = Color.white;
    public Color colorStarchyFood = Color.white;

    private SpriteRenderer m_spriteRenderer;

    public float minAlpha = .3f;
    private float scaleFactor = .8f;

    private float m_range;

    private bool isStarted;

    public override ETYPE GetEntityType()
    {
        return ETYPE.EXPLOSION;
    }

    public void StartExplode()
    {
        isStarted = true;
    }

    //### Entity ################################################

    protected override void Awake()
    {
        base.Awake();
        m_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        transform.localScale = Vector2.zero;
    }
    protected override void Start()
    {
        base.Start();
        // Start runs after Instantiate has returned, so the category set by the creator is already
        // in place.
        _UpdateColor();
    }

    //### Monobehaviour #########################################

    protected override void Update()
    {
        base.Update();

        //##########################
        if (isStarted)
        {
            m_range += (propagationSpeed * Time.deltaTime);
            if (m_range >= maxRange)
            {
                // Destroy takes effect at the end of the frame, so the scaling below still runs
                // this frame.
                Destroy(gameObject);
            }
            else
            {
                _CheckHit();
            }
        }

        //##########################
        float rangeRatio = m_range / maxRange;
        float scale = scaleFactor * m_range;
        transform.localScale = new Vector3(scale, scale, 1);
        // Alpha falls linearly from 1 to minAlpha; e.g. maxRange 3.5 and propagationSpeed 1 give,
        // after 1.75 s, ratio 0.5, scale 1.4 and alpha 0.65.
        float alpha = 1 - (1 - minAlpha) * rangeRatio;
        Color color = m_spriteRenderer.color;
        color.a = alpha;
        m_spriteRenderer.color = color;
    }

    private void _CheckHit()
    {
        if (hasHitTarget)
        {
            return;
        }

        // item can pop other (not owner) microwaves
        List<IAtlasItem> list = new List<IAtlasItem>();
        WorldAtlas.Instance.GetByETYPE(ETYPE.MICROWAVE, ref list);
        foreach (Microwave microwave in list)
        {
            if (microwave == owner)
            {
                continue; // ignore the microwave that exploded
            }
            float distSqr = (microwave.transform.position - transform.position).sqrMagnitude;
            // Every non-owner microwave in range on that frame is hit, each losing its item before
            // taking damage.
            if (distSqr < m_range * m_range)
            {
                microwave.EjectItem();
                microwave.Hit(damage, ETYPE.EXPLOSION);
                hasHitTarget = true;
            }
        }
    }

    private void _UpdateColor()
    {
        Color color = Color.white;
        switch (itemCategory)
        {
            // Since UNDEFINED equals MEAT, meat items get colorMeat; CUP_NOODLE matches no case
            // and stays white.
            case EdibleItem.CATEGORY.UNDEFINED:
                color = colorMeat;
                break;
            case EdibleItem.CATEGORY.VEGETABLE:
                color = colorVegetables;
                break;
            case EdibleItem.CATEGORY.STARCHY_FOOD:
                color = colorStarchyFood;
                break;
        }
        m_spriteRenderer.color = color;
    }
}
