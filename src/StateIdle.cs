/*
 * Waits in place for a random time: OnEnter draws a countdown between the two bounds, and the
 * state reports finished once it reaches zero. Time arrives already scaled by the machine's speed,
 * so speed 2 halves the wait.
 */
using UnityEngine;

public class StateIdle : AIState
{
    protected float _durationMin = 0.5f;
    protected float _durationMax = 2.0f;

    protected float _countdown;

    public StateIdle(float durationMin, float durationMax)
    {
        this._durationMin = durationMin;
        this._durationMax = durationMax;
    }

    public override void OnUpdate(float deltaTime)
    {
        _countdown -= deltaTime;
    }
    public override void OnEnter()
    {
        _countdown = UnityEngine.Random.Range(_durationMin, _durationMax);
    }
    public override bool IsFinished()
    {
        return _countdown <= 0;
    }

}
