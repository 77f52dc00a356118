/*
 * Tracks which entity and collider pairs are inside this object's 2D triggers, and turns Unity's
 * trigger messages into calls to the subclass's OnEnter, OnStay and OnExit. A pair is added on
 * trigger enter. Each Update then calls OnStay for it while both its entity and its collider stay
 * enabled, and removes it otherwise. Trigger exit, the entity's destroy callback, disabling this
 * component, or all of this object's own colliders being disabled also remove pairs, and each
 * removal calls OnExit. An entity is subscribed to its onDestroyDelegate when its first pair is
 * added, and unsubscribed when its last pair goes.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AGenericTrigger : MonoBehaviour {
    /// <summary>
    /// Pairs compare by value, so Contains and Remove match only when both the entity and the
    /// collider are the same.
    /// </summary>
    struct Collided
    {
        public Entity entity;
        public Collider2D collider;
    }

    /// <summary>
    /// Pairs currently inside, in entry order; the same entity may appear once per collider it
    /// touches.
    /// </summary>
    List<Collided> toApplyList = new List<Collided>();
    /// <summary>
    /// This object's own colliders, read once in Awake; Update treats the trigger as off when none
    /// of them is enabled.
    /// </summary>
    List<Collider2D> colliderList = new List<Collider2D>();
    /*
        ABSTRACT METHODS
    */
    abstract protected void OnEnter(Entity toApply, Collider2D collider);
    abstract protected void OnExit(Entity toApply, Collider2D collider);
    abstract protected void OnStay(Entity toApply, Collider2D collider);
    

    /*
     * METHODS
     */
    protected virtual void Awake()
    {
        colliderList.AddRange(GetComponents<Collider2D>());
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Collided collided;
        collided.entity = other.gameObject.GetComponentInParent<Entity>();
        collided.collider = other;

        // Only entities are tracked; a collider with no Entity above it is ignored.
        if (null == collided.entity)
        {
            return;
        }

        // A second collider of an already tracked entity is a new pair, so it gets its own
        // OnEnter.
        if (!toApplyList.Contains(collided))
        {
            // Checked before the Add; after it the entity would always count as collided and would
            // never be subscribed.
            if (!isCollided(collided.entity))
            {
                collided.entity.onDestroyDelegate += Remove;
            }

            toApplyList.Add(collided);
            
            OnEnter(collided.entity, collided.collider);
        }
    }
    
    void OnTriggerExit2D(Collider2D other)
    {
        Collided collided;
        collided.entity = other.gameObject.GetComponentInParent<Entity>();
        collided.collider = other;

        RemoveCollided(collided);
    }

    void OnDisable()
    {
        Reset();
    }
    
    /// <summary>
    /// Subscribed to each tracked entity's onDestroyDelegate. It drops every pair of that entity,
    /// and each dropped pair calls OnExit. Matches are collected first because RemoveCollided
    /// changes toApplyList, which cannot change inside its own foreach.
    /// </summary>
    public void Remove(Entity entity)
    {
        // multiple
        List<Collided> toRemove = new List<Collided>();

        foreach (Collided collided in toApplyList)
        {
            if (collided.entity == entity)
            {
                toRemove.Add(collided);
            }

        }

        foreach (Collided collided in toRemove)
        {
            RemoveCollided(collided);
        }
    }

    private void RemoveCollided(Collided collided)
    {
        if (toApplyList.Contains(collided))
        {
            {
                toApplyList.Remove(collided);

                // Unsubscribe only when no other pair of this entity is left, matching the single
                // subscription made on its first enter.
                if (!isCollided(collided.entity))
                {
                    collided.entity.onDestroyDelegate -= Remove;
                }
            }

            OnExit(collided.entity, collided.collider);
        }
    }
    
    /// <summary>
    /// Calls OnExit for every pair and unsubscribes their destroy callbacks.
    /// </summary>
    public void Reset()
    {
        foreach (Collided c in toApplyList)
        {
            c.entity.onDestroyDelegate -= Remove;
            OnExit(c.entity, c.collider);
        }

        // Cleared after the loop, since the list cannot be changed while it is being iterated.
        toApplyList.Clear();
    }

    protected virtual void Update()
    {
        bool active = false;

        // Active if any own collider is enabled. With an empty list, Reset runs every frame.
        foreach (Collider2D c in colliderList)
        {
            active |= c.enabled;
        }

        if (!active)
        {
            Reset();
            return;
        }

        // Removals are deferred for the same reason as in Remove.
        List<Collided> toRemove = new List<Collided>();

        foreach (Collided c in toApplyList)
        {
            if (c.entity.isActiveAndEnabled && c.collider.enabled)
            {
                OnStay(c.entity, c.collider);
            }
            else
            {
                toRemove.Add(c);
            }
        }

        foreach (Collided r in toRemove)
        {
            RemoveCollided(r);
        }

    }

    protected bool isCollided(Entity entity)
    {
        foreach (Collided c in toApplyList)
        {
            if(c.entity == entity)
            {
                return true;
            }
        }

        return false;
    }
}
