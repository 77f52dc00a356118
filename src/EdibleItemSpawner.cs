/*
 * Marks a spot where edible items are dropped and reports whether that spot is clear, counting
 * both items already near it and items still falling toward it.
 */
using UnityEngine;

internal class EdibleItemSpawner : Entity
{
    [System.NonSerialized]
    public float itemDetectionRadius = 1;

    public override ETYPE GetEntityType()
    {
        return ETYPE.EDIBLE_ITEM_SPAWNER;
    }

    public bool IsFree()
    {
        foreach (EdibleItem item in EdibleItem.allItems)
        {
            float distSqr = (item.transform.position - transform.position).sqrMagnitude;
            if (distSqr < itemDetectionRadius * itemDetectionRadius)
            {
                return false;
            }

            // Also check item dropping on spawner
            if (item.isDropping)
            {
                Vector2 spawnerPos = transform.position;
                // A falling item starts high above its target, so its destination rather than its
                // position shows that it will land here.
                distSqr = (item.dropDestination - spawnerPos).sqrMagnitude;
                if (distSqr < itemDetectionRadius * itemDetectionRadius)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void DropItem(EdibleItem item)
    {
        if (null == item)
        {
            return;
        }

        // Only the x and y of the spawner position reach Drop.
        item.Drop(transform.position);
    }

    //### Entity ################################################

    protected override void Awake()
    {
        base.Awake();

        SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        // Only the first SpriteRenderer found is hidden, so the spawner itself is not drawn.
        spriteRenderer.enabled = false;
    }
}
