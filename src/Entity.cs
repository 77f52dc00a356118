/*
 * Base component for every object taking part in the world: it registers with WorldAtlas in Start
 * and, in OnDestroy, fires onDestroyDelegate and then unregisters. Awake gathers the sprite
 * renderers that later colour and sorting changes touch. Update advances buffs and animations only
 * while not paused, and applies sorting-order offset changes once per frame. Subclasses override
 * GetEntityType so atlas lookups and the hierarchy helpers can tell them apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class Entity : MonoBehaviour, IAtlasItem
{
    [HideInInspector]
    public bool isWallColliding = false;

    //### static ################################################
    public const int SPRITE_SORTINGORDER_INTERVAL = 100;

    //### events ################################################
    public OnDestroyEntityDelegate onDestroyDelegate;

    //### attributes ############################################
    [HideInInspector]
    public bool isHeadLockCanCharge = true;  

    [HideInInspector]
    public bool controllable = true;  

    /// <summary>
    /// Offset already applied to the sprites; UpdateLayerOffset compares it with
    /// mSortingOrderOffset to know how far to shift.
    /// </summary>
    private int mSortingOrderOffset = 0;
    private int mLastSortingOrderOffset = 0;
    private bool mIgnoreSortingOrderOffset = false;
    private bool mIsPaused;
    protected AtlasItemData atlasItemData = new AtlasItemData();
    protected List<Buff> buffList = new List<Buff>();
    public float spawnGizmosSize = 1f;
    public Color spawnGizmosColor = Color.green;
    public List<GameObject> spriteContainersList = new List<GameObject>();
    protected List<SpriteRenderer> spritesList = new List<SpriteRenderer>();
    /// <summary>
    /// Setting this only records the value; the sprites change on the next Update.
    /// </summary>
    public int sortingOrderOffset
    {
        get { return mSortingOrderOffset; }
        set { mSortingOrderOffset = value;  }
    }
    public bool ignoreSortingOrderOffset
    {
        get { return mIgnoreSortingOrderOffset; }
        set { mIgnoreSortingOrderOffset = value; }
    }
    public bool isPaused
    {
        get { return mIsPaused; }
    }

    /// <summary>
    /// Reused scratch list so UpdateBuffs can collect finished buffs without allocating each frame.
    /// </summary>
    private List<Buff> tmp_toRemove = new List<Buff>();

    //### public interface ######################################
    public virtual ETYPE GetEntityType()
    {
        return ETYPE.BASE;
    }

    public AtlasItemData GetAtlasItemData()
    {
        return atlasItemData;
    }

    /// <summary>
    /// Called from Start right after registration, so overrides run once when the entity spawns.
    /// </summary>
    public virtual void Reset()
    {
        ClearBuffs();
    }

    public virtual void Pause()
    {
        mIsPaused = true;
    }

    public virtual void Unpause()
    {
        mIsPaused = false;
    }

    //### MonoBehaviour #########################################

    protected virtual void Awake()
    {
        if (spriteContainersList.Count == 0)
        {
            // Without explicit containers every SpriteRenderer below this object is used, inactive
            // ones included.
            spritesList.AddRange(GetComponentsInChildren<SpriteRenderer>(true));
        }
        else
        {
            foreach (GameObject obj in spriteContainersList)
            {
                spritesList.AddRange(obj.GetComponentsInChildren<SpriteRenderer>(true));
            }
        }
    }

    protected virtual void Start()
    {
        WorldAtlas.Instance.Register(this);
        Reset();
    }

    protected virtual void Update()
    {
        if (!isPaused)
        {
            UpdateBuffs();
            UpdateAnims();
        }
        // Sorting changes still apply while paused.
        UpdateLayerOffset();
    }

    protected virtual void OnDestroy()
    {
        if (onDestroyDelegate != null)
        {
            onDestroyDelegate.Invoke(this);
        }
        WorldAtlas.Instance.Unregister(this);
    }

    //### hierarchy #############################################

    public bool IsParentOf(ETYPE type)
    {
        // These helpers pass this entity's type to EntityTypes, so an override of GetEntityType
        // changes their answers.
        return EntityTypes.isParentOf(GetEntityType(), type);
    }

    public bool IsChildOf(ETYPE type)
    {
        return EntityTypes.isChildOf(GetEntityType(), type);
    }

    public bool IsEqualOrParentOf(ETYPE type)
    {
        return EntityTypes.isEqualOrParentOf(GetEntityType(), type);
    }

    public bool IsEqualOrChildOf(ETYPE type)
    {
        return EntityTypes.isEqualOrChildOf(GetEntityType(), type);
    }

    //### buff ##################################################

    public void AddBuff(Buff buff)
    {
        // Buffs start at once when added; RemoveBuff calls Reset and ClearBuffs calls End, while
        // buffs that finish on their own are only taken off the list.
        buffList.Add(buff);
        buff.Start(this);
    }

    public void RemoveBuff(Buff buff)
    {
        buff.Reset();
        buffList.Remove(buff);
    }

    private void UpdateBuffs()
    {
        foreach (Buff buff in buffList)
        {
            buff.Update();
            if (buff.IsFinished())
            {
                tmp_toRemove.Add(buff);
            }
        }

        // remove after in case we modify the list
        foreach (Buff buff in tmp_toRemove)
        {
            buffList.Remove(buff);
        }
        tmp_toRemove.Clear();
    }

    public Buff GetBuff(BUFFTYPE type)
    {
        // Returns the first buff of that type, or null if there is none.
        return buffList.Find(result => result.GetBuffType() == type);
    }

    public List<Buff> GetBuffs(BUFFTYPE type)
    {
        return buffList.FindAll(result => result.GetBuffType() == type);
    }

    public void ClearBuffs()
    {
        foreach (Buff buff in buffList)
        {
            buff.End();
        }
        buffList.Clear();
    }


    //### physic ################################################

    void OnCollisionEnter2D()
    {
        // A single flag, not a count, so any collision exit clears it.
        isWallColliding = true;
    }

    void OnCollisionExit2D()
    {
        isWallColliding = false;
    }


    protected virtual void UpdateAnims()
    {
    }

    protected virtual void UpdateLayerOffset()
    {
        if (mSortingOrderOffset != mLastSortingOrderOffset)
        {
            foreach (SpriteRenderer sprite in spritesList)
            {
                int offset = sprite.sortingOrder;
                // Moves each sprite by the change in offset times 100; e.g. offset 0 to 2 takes
                // order 5 to 205, and a later change to 1 takes it to 105.
                offset -= mLastSortingOrderOffset * SPRITE_SORTINGORDER_INTERVAL;
                offset += mSortingOrderOffset * SPRITE_SORTINGORDER_INTERVAL;
                sprite.sortingOrder = offset;
            }
            mLastSortingOrderOffset = mSortingOrderOffset;
        }
    }

    public void setColor(Color color)
    {
        foreach (SpriteRenderer sr in spritesList)
        {
            sr.color = color;
        }
    }
}
