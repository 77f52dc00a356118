/*
 * Exposes the last footer to run Awake through the static Instance, and plays its fight, win and
 * draw animations by setting named triggers on the Animator found on the same object.
 */
using UnityEngine;

class HUDFooter : MonoBehaviour 
{
    public static HUDFooter Instance;

    Animator m_animator;
   
    void Awake()
    {
        Instance = this; // singleton assignment
        m_animator = GetComponent<Animator>();
    }

    public void PlayFightAnim()
    {
        m_animator.SetTrigger("TriggerFight");
    }

    public void PlayP1WinAnim()
    {
        m_animator.SetTrigger("TriggerP1Win");
    }

    public void PlayP2WinAnim()
    {
        m_animator.SetTrigger("TriggerP2Win");
    }

    public void PlayDrawAnim()
    {
        m_animator.SetTrigger("TriggerDraw");
    }
}
