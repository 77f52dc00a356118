/*
 * A timed effect on an Entity with a three-step lifecycle. Start moves it from UNDEFINED to
 * APPLIED and calls OnStart. Update calls OnUpdate each frame while APPLIED and ends the buff once
 * the countdown drops below zero. End calls OnEnd and marks it FINISHED, and Reset returns a
 * started buff to UNDEFINED so that Start can run again.
 */
using UnityEngine;

public abstract class Buff  {
    public enum STATE { UNDEFINED = -1, APPLIED = 0, FINISHED = 1 }

    protected Entity entity;
    /// <summary>
    /// A negative duration means no time limit, because Update only counts down positive values.
    /// </summary>
    protected float duration = -1;
    protected float countdown = -1;
    protected Color color = Color.white;

    private STATE state = STATE.UNDEFINED;

    public abstract BUFFTYPE GetBuffType();
    protected abstract void OnStart();
    protected abstract void OnEnd();
    protected abstract void OnUpdate();

    public Buff(float _duration = -1)
    {
        state = STATE.UNDEFINED;
        duration = _duration;
        countdown = duration;
    }

    public void Start (Entity _entity) 
    {
        if(state != STATE.UNDEFINED)
            return;

        entity = _entity;
        state = STATE.APPLIED;
        // The countdown restarts here too, so a reset buff gets its full duration again.
        countdown = duration;

        OnStart();
	}

    public void End()
    {
        if(state != STATE.APPLIED) return;
        
        state = STATE.FINISHED;
        OnEnd();
    }

    public void Update() 
    {
        if(state != STATE.APPLIED) return;

        // OnUpdate runs before the countdown check, so the last frame still gets it. A duration of
        // 0.5 with 0.2 s frames ends on the third frame (0.3, 0.1, then -0.1).
        OnUpdate();
        if (countdown > 0)
        {
            countdown -= Time.deltaTime;
            if(countdown < 0) End();
        }

    }

    public void Reset()
    {
        if(state == STATE.UNDEFINED)
            return;

        state = STATE.UNDEFINED;

        OnEnd();
    }

    public bool IsFinished()
    {
        return state == STATE.FINISHED;
    }
}
