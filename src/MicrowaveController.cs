/*
 * Controls a Microwave from one local player's input while the level is in game. Each frame it
 * forwards the stick axis as movement. When the catch button is pressed and nothing is held, it
 * grabs the nearest edible item without an owner, provided that item is catchable. The player type
 * selects local input 0 or 1; any other type, or a missing input, leaves the microwave without
 * control.
 */
using UnityEngine;
using System.Collections.Generic;

public class MicrowaveController : MonoBehaviour
{

    public Const.PLAYER_TYPE playerType = Const.PLAYER_TYPE.UNDEFINED;

    private Microwave m_microwave;

    
    /*
     * METHODS
     */
    private void Awake()
    {
        m_microwave = GetComponent<Microwave>();
    }

    void Start ()
	{
	
	}
	
	void Update ()
	{
        if (LevelManager.Instance.state != LevelManager.STATE.INGAME)
            return;

        _UpdateAxis();

        // Only the single nearest item is tested for isCatchable, so a nearer item that can't be
        // caught means nothing is grabbed, even when a farther one could be.
        EdibleItem closestItem = _GetClosestEdibleItem();

        if (null != closestItem)
        {
            PlayerInput playerInput = _GetInput();
            if(null != playerInput
                && playerInput.GetButtonDown(GameInput.BUTTON.CATCH)
                && m_microwave.grabbedItem == null
                && closestItem.isCatchable)
            {
                m_microwave.GrabItem(closestItem);
            }
        }
    }

    private void _UpdateAxis()
    {
        PlayerInput playerInput = _GetInput();
        if (null == playerInput)
            return;

        Vector2 axis = playerInput.GetAxis();
        m_microwave.MoveToDirection(axis);
    }

    private EdibleItem _GetClosestEdibleItem()
    {
        EdibleItem closestItem = null;
        float closestItemDistance = float.PositiveInfinity;

        List<IAtlasItem> atlasItemList = new List<IAtlasItem>();
        WorldAtlas.Instance.GetByETYPE(ETYPE.EDIBLE_ITEM, ref atlasItemList);

        // Each atlas item of this type is cast to EdibleItem. Squared distances are compared,
        // which keeps the same order as true distances.
        foreach (EdibleItem item in atlasItemList)
        {
            if (item.owner)
                continue;

            float distance = (m_microwave.transform.position - item.transform.position).sqrMagnitude;
            if(distance < closestItemDistance)
            {
                closestItem = item;
                closestItemDistance = distance;
            }
        }

        return closestItem;
    }
    
    
    private PlayerInput _GetInput()
    {
        switch (playerType)
        {
            case Const.PLAYER_TYPE.P1:
                // Returns null when fewer local inputs exist than this player's index needs.
                if (GameManager.Instance.localPlayerInputs.Count > 0)
                {
                    return GameManager.Instance.localPlayerInputs[0];
                }
                break;
            case Const.PLAYER_TYPE.P2:
                if (GameManager.Instance.localPlayerInputs.Count > 1)
                {
                    return GameManager.Instance.localPlayerInputs[1];
                }
                break;
        }

        return null;
    }
    
}
