/*
 * Moves the machine's entity in a fixed direction for a random time between the two bounds,
 * calling MoveToDirection on entry and on every update. SetDirection changes the heading mid-state
 * and applies it at once, which needs _machine to have been set by AddState.
 */
using UnityEngine;

public class StateMoveToDir : AIState
{
    protected float _durationMin = 0.5f;
    protected float _durationMax = 2.0f;

    protected float _countdown;

    protected Vector2 _direction = Vector2.right;

    public StateMoveToDir(float durationMin, float durationMax, Vector2 direction)
    {
        this._durationMin = durationMin;
        this._durationMax = durationMax;
        this._direction = direction;
    }

    public override void OnUpdate(float deltaTime)
    {
        _countdown -= deltaTime;
        _machine._entity.MoveToDirection(_direction);
    }

    public override void OnEnter()
    {
        _countdown = UnityEngine.Random.Range(_durationMin, _durationMax);
        _machine._entity.MoveToDirection(_direction);
    }

    public override bool IsFinished()
    {
        return _countdown <= 0;
    }

    public void SetDirection(Vector2 direction)
    {
        this._direction = direction;
        _machine._entity.MoveToDirection(_direction);
    }
}
