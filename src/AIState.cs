/*
 * Base state with no-op hooks; AddState fills _machine and _weight. By default Evaluate scores 1
 * and IsFinished is true, so a state that keeps the default is stopped right after its first
 * update.
 */
using UnityEngine;

public class AIState
{
    public AIStateMachine _machine;
    public int _priority;
    public int _weight;

    public virtual void OnUpdate(float deltaTime)
    {

    }
    public virtual void OnEnter()
    {

    }
    public virtual void OnExit()
    {

    }

    public virtual float Evaluate()
    {
        return 1;
    }

    public virtual bool IsFinished()
    {
        return true;
    }

    public virtual void OnDrawGizmos()
    {
    }


    public virtual void OnGUI()
    {

    }


}
