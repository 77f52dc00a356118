/*
 * Static range and line-of-sight tests for AI, both working in the XY plane. IsTargetAtRange only
 * compares squared distances. CanSeeTarget does the same distance check first, then casts a 2D ray
 * that stops on the first collider found in either the target's layer or a blocking layer.
 */
using UnityEngine;
using System;

public class AIHelpers
{
    /// <summary>
    /// Layer names that callers can pass as sightBlockLayerTab.
    /// </summary>
    public static String[] DEFAULT_SIGHT_BLOCK_LAYERS = new String[] { "Wall" };


    public static bool IsTargetAtRange(Entity entity, Entity target, float range)
    {
        if (target == null)
        {
            return false;
        }

        // TEST DISTANCE
        Vector3 direction = target.transform.position - entity.transform.position;
        // Dropping z means depth offsets do not count: with range 3, an offset of (2, 2, 5) gives
        // 8 < 9, so the target is in range.
        direction.z = 0;
        // The comparison is strict, so a target exactly at range counts as out of range.
        return direction.sqrMagnitude < (range * range);
    }

    public static bool CanSeeTarget(Entity entity, Entity target, string targetColliderLayer, string[] sightBlockLayerTab, float range = float.PositiveInfinity)
    {
        if (target == null)
        {
            return false;
        }

        // TEST DISTANCE
        Vector3 direction = target.transform.position - entity.transform.position;
        direction.z = 0;
        if (direction.sqrMagnitude > range * range)
        {
            return false;
        }

        // TEST SIGHT

        // RAYCAST WORKS ONLY WITH Y != 0 AND X != 0
        if (direction.y == 0)
        {
            direction.y = 0.00001f;
        }
        if (direction.x == 0)
        {
            direction.x = 0.00001f;
        }

        // Target layer + sight blocking layers
        int targetLayer = LayerMask.NameToLayer(targetColliderLayer);
        LayerMask mask = 1 << targetLayer | LayerMask.GetMask(sightBlockLayerTab);

        // RAYCAST
        RaycastHit2D hitInfo = Physics2D.Raycast(entity.transform.position, direction.normalized, Mathf.Infinity, mask);
        // This is true when the first hit is any collider on the target's layer, not necessarily
        // the target itself; a blocker in front gives false.
        if (hitInfo.collider != null && hitInfo.collider.gameObject.layer == targetLayer)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


}
