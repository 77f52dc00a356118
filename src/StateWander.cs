/*
 * Moves the entity along a random heading for a random time. OnEnter draws the countdown and an
 * angle, passes the angle through Utils.DiscretizeAngle with _directionStep, and turns the result
 * into a unit direction. OnUpdate keeps moving the entity and records its squared speed for the
 * wall check in IsFinished.
 */
using UnityEngine;

public class StateWander : AIState
{
    protected float _durationMin = 0.5f;
    protected float _durationMax = 2.0f;


    protected int _directionStep = 0;
    /// <summary>
    /// The value -1 disables the wall check in IsFinished.
    /// </summary>
    protected float _maxSpeedOnWall = -1f;



    protected float _countdown;
    public Vector2 direction = Vector2.zero;

    private float currentSpeed = 0f;

    public StateWander(float durationMin, float durationMax, int directionStep = 0, float maxSpeedOnWall = -1f)
    {
        this._durationMin = durationMin;
        this._durationMax = durationMax;
        this._directionStep = directionStep;
        this._maxSpeedOnWall = maxSpeedOnWall;
    }

    public override void OnUpdate(float deltaTime)
    {
        _countdown -= deltaTime;
        _machine._entity.MoveToDirection(direction);
        // Stored squared, to match the squared limit in IsFinished.
        this.currentSpeed = _machine._entity.Speed.sqrMagnitude;
    }

    public override void OnEnter()
    {
        _countdown = UnityEngine.Random.Range(_durationMin, _durationMax);

        float angle = UnityEngine.Random.Range(0f, UnityEngine.Mathf.PI * 2f);
        angle = Utils.DiscretizeAngle(angle, this._directionStep);

        this.direction.x = UnityEngine.Mathf.Cos(angle);
        this.direction.y = UnityEngine.Mathf.Sin(angle);
    }
    public override float Evaluate()
    {
        return 1;
    }
    public override bool IsFinished()
    {
        // The state also ends early when the entity hits a wall while moving slowly. With
        // maxSpeedOnWall 0.5 the limit on squared speed is 0.25, so a speed of (0.3, 0.3), squared
        // 0.18, ends the state.
        return _countdown <= 0 || (this._maxSpeedOnWall > -1 && _machine._entity.isWallColliding && currentSpeed <= this._maxSpeedOnWall * this._maxSpeedOnWall);
    }

}
