/*
 * Weighted state machine for the Alive component on the same object. AddState registers states
 * into numbered behaviors, each a list used for weighted random picks, and also indexes named
 * states by the key "behaviorId_name". Each Update ticks the current state with time scaled by
 * speed. When the state reports finished, StopCurrentState picks a successor from its configured
 * next state or next behavior, and otherwise falls back to a random pick in the current behavior.
 * Every switch goes through ChangeState, which calls OnExit, OnStateFinished, OnEnter and
 * OnStateStart in that order.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIStateMachine : MonoBehaviour
{
    /// <summary>
    /// When this is false, Update does nothing, so the current state is neither ticked nor stopped.
    /// </summary>
    public bool isActive = true;

    protected class StateInfo
    {
        public int behaviorId;
        public AIState state;
        public int weight;
        public string name;
        public string key;

        public string nextStateName;
        public int nextBehaviorId;
    }

    private string NAME_SEPARATOR = "_";

    protected int _currentBehaviorId = -1;
    protected AIState _currentState;
    protected AIStateMachine.StateInfo _currentStateInfo;
    protected string _currentStateName = string.Empty;

    [HideInInspector]
    public Alive _entity;

    /// <summary>
    /// Holds one list per behavior id, in registration order. A state with an empty name lives only
    /// here and can be reached only by a random pick.
    /// </summary>
    protected Dictionary<int, List<AIStateMachine.StateInfo>> _behaviorDict = new Dictionary<int, List<AIStateMachine.StateInfo>>();
    /// <summary>
    /// The first registration per key wins; later duplicates stay only in the behavior list.
    /// </summary>
    protected Dictionary<string, AIStateMachine.StateInfo> _stateByKeyDict = new Dictionary<string, AIStateMachine.StateInfo>();

    public float speed = 1f;
    /// <summary>
    /// Seconds of unscaled time between the refresh flags passed to UpdateBehavior.
    /// </summary>
    protected float behaviorRefreshPeriode = 0.2f;
    /// <summary>
    /// Starts at 0, so the very first Update already asks for a refresh.
    /// </summary>
    protected float behaviorRefreshCountdown;

    private bool _hasStateChanged;
    private bool _isStateChanging;
    /// <summary>
    /// Pending target of ChangeState, also read and replaced while a change is in progress.
    /// </summary>
    private StateInfo nextStateInfo;

    public virtual void Awake()
    {
        _entity = GetComponent<Alive>();
    }

    public virtual void Start()
    {

    }

    public void Update()
    {
        if (!isActive)
            return;

        // UPDATE CURRENT STATE
        _currentState.OnUpdate(Time.deltaTime * speed);

        // STOP CURRENT STATE
        if (_currentState.IsFinished())
        {
            StopCurrentState();
        }

        // UPDATE BEHAVIOR
        bool needBehaviorRefresh = false;
        // The refresh period counts real Time.deltaTime, not scaled by speed; with the 0.2
        // default, UpdateBehavior gets true about five times a second.
        behaviorRefreshCountdown -= Time.deltaTime;
        if (behaviorRefreshCountdown <= 0)
        {
            behaviorRefreshCountdown = behaviorRefreshPeriode;

            // CHANGE BEHAVIOR
            needBehaviorRefresh = true;
        }
        UpdateBehavior(Time.deltaTime * speed, needBehaviorRefresh);
    }

    public string DebugString()
    {
        return _currentState.ToString();
    }

    public void AddState(int behaviorId, AIState state, string name, int weight)
    {
        // These overloads default nextBehavior to the same behavior and nextState to empty, which
        // StopCurrentState reads as having no explicit successor.
        this.AddState(behaviorId, state, name, weight, behaviorId, string.Empty);
    }

    public void AddState(int behaviorId, AIState state, string name, int weight, string nextState)
    {
        this.AddState(behaviorId, state, name, weight, behaviorId, nextState);
    }

    public void AddState(int behaviorId, AIState state, string name, int weight, int nextBehavior)
    {
        this.AddState(behaviorId, state, name, weight, nextBehavior, string.Empty);
    }

    public void AddState(int behaviorId, AIState state, string name, int weight, int nextBehavior, string nextState)
    {
        // Weight and machine are also written into the state itself, so one AIState instance added
        // twice keeps the values of the last call.
        state._weight = weight;
        state._machine = this;

        if (!this._behaviorDict.ContainsKey(behaviorId))
        {
            this._behaviorDict.Add(behaviorId, new List<StateInfo>());
        }

        AIStateMachine.StateInfo stateInfo = new AIStateMachine.StateInfo();
        stateInfo.behaviorId = behaviorId;
        stateInfo.state = state;
        stateInfo.weight = weight;
        stateInfo.name = name;
        // For example, behavior 2 with the name "Idle" gives the key "2_Idle".
        stateInfo.key = GetStateKey(behaviorId, name);
        stateInfo.nextStateName = nextState;
        stateInfo.nextBehaviorId = nextBehavior;

        this._behaviorDict[behaviorId].Add(stateInfo);
        if (name != string.Empty && !this._stateByKeyDict.ContainsKey(stateInfo.key))
        {
            this._stateByKeyDict.Add(stateInfo.key, stateInfo);
        }
    }

    protected virtual void UpdateBehavior(float time, bool needBehaviorRefresh)
    {

    }


    /// <summary>
    /// With interruption, this switches at once to a random state of behaviorId; if nothing there
    /// scores above zero, nothing changes, not even the behavior id. Without interruption only the
    /// id is stored, and the next state is drawn from it when the current one finishes with no
    /// configured successor.
    /// </summary>
    public void SetBehavior(int behaviorId, bool interuptCurrentState)
    {
        // CHANGE STATE
        if (interuptCurrentState)
        {
            StateInfo stateInfo = SelectNewStateAtRandom(behaviorId);
            if (stateInfo != null)
            {
                ChangeState(stateInfo);
            }
        }

        // SAVE NEXT BEHAVIOR
        else
        {
            _currentBehaviorId = behaviorId;
        }
    }

    protected void ChangeState(StateInfo newStateInfo)
    {
        // A call arriving from inside a hook stores its target here and returns below. One made
        // during OnExit or OnStateFinished replaces nextStateInfo and becomes the state applied
        // here; one made during OnEnter or OnStateStart is applied by the recursive call at the
        // end.
        nextStateInfo = newStateInfo;

        if (_isStateChanging)
        {
            return;
        }
        _isStateChanging = true;

        if (_currentState != null)
        {
            _currentState.OnExit();
            // This receives the incoming state's behavior id and name, not those of the state that
            // ended.
            OnStateFinished(nextStateInfo.behaviorId, nextStateInfo.name);
        }

        _currentBehaviorId = nextStateInfo.behaviorId;
        _currentState = nextStateInfo.state;
        _currentStateInfo = nextStateInfo;

        _hasStateChanged = true;

        _currentStateName = nextStateInfo.name;

        // Cleared before OnEnter, so only requests made from OnEnter or OnStateStart are still set
        // when the check below runs.
        nextStateInfo = null;
        _currentState.OnEnter();


        OnStateStart();

        _isStateChanging = false;

        if (nextStateInfo != null)
        {
            ChangeState(nextStateInfo);
        }
    }

    public virtual void OnStateStart()
    {

    }

    public virtual void OnStateFinished(int nextBehaviorId, string nextStateName)
    {

    }

    /// <summary>
    /// Returns null when the behavior is unknown or nothing scores above zero. Candidates pass on
    /// Evaluate times weight, and the pick accumulates that same score.
    /// </summary>
    protected StateInfo SelectNewStateAtRandom(int behaviorId)
    {
        if (!this._behaviorDict.ContainsKey(behaviorId))
        {
            return null;
        }

        // SELECT NEW STATES
        List<StateInfo> selectedStateInfoList = new List<StateInfo>();
        float availableStatesInfoWeight = 0;
        foreach (StateInfo stateInfo in this._behaviorDict[behaviorId])
        {
            float weight = stateInfo.state.Evaluate() * stateInfo.weight;
            if (weight > 0)
            {
                selectedStateInfoList.Add(stateInfo);
                availableStatesInfoWeight += weight;
            }
        }

        // SELECT RANDOM STATE
        float rnd = UnityEngine.Random.Range(0f, availableStatesInfoWeight);
        float accWeight = 0;
        foreach (StateInfo stateInfo in selectedStateInfoList)
        {
            accWeight += stateInfo.state.Evaluate() * stateInfo.weight;
            if (accWeight > rnd)
            {
                return stateInfo;
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up the same "behaviorId_name" key that AddState builds; an unknown key only logs a
    /// warning and keeps the current state.
    /// </summary>
    public void SetState(int behaviorId, string stateName)
    {
        string stateKey = GetStateKey(behaviorId, stateName);
        if (!_stateByKeyDict.ContainsKey(stateKey))
        {
            Debug.LogWarning("StateMachine - State not found. Behavior : " + behaviorId + ". State : " + stateName);
            return;
        }

        // CHANGE CURRENT STATE WITH REQUESTED STATE
        StateInfo newStateInfo = this._stateByKeyDict[stateKey];
        ChangeState(newStateInfo);
    }

    /// <summary>
    /// Update calls this when the current state reports finished. The successor is chosen in this
    /// order: an explicit next state name looked up in nextBehaviorId, then a random pick in a
    /// differing nextBehaviorId, then a random pick in _currentBehaviorId.
    /// </summary>
    public void StopCurrentState()
    {
        _hasStateChanged = false;

        // SELECT STATE
        if (!_hasStateChanged)
        {
            StateInfo newStateInfo = null;

            // SELECT STATE - NEXT ROLE
            if (_currentStateInfo.nextStateName != string.Empty || _currentStateInfo.nextBehaviorId != _currentStateInfo.behaviorId)
            {
                // SELECT STATE - NEXT ROLE - STATE
                if (_currentStateInfo.nextStateName != string.Empty)
                {
                    string stateKey = GetStateKey(_currentStateInfo.nextBehaviorId, _currentStateInfo.nextStateName);
                    if (this._stateByKeyDict.ContainsKey(stateKey))
                    {
                        newStateInfo = this._stateByKeyDict[stateKey];
                    }
                    else
                    {
                        // After the warning newStateInfo stays null, so the fallback below picks
                        // at random in the current behavior.
                        Debug.LogWarning("StateMachine - Next state not found. Behavior : " + _currentBehaviorId + ". Previous state : " + _currentStateName + ". Next behavior : " + _currentStateInfo.nextBehaviorId + ". Next state : " + _currentStateInfo.nextStateName);
                    }
                }
                // SELECT STATE - NEXT ROLE - RANDOM
                else
                {
                    newStateInfo = SelectNewStateAtRandom(_currentStateInfo.nextBehaviorId);
                }
            }

            // SELECT STATE - NO NEXT STATE FOUND
            if (newStateInfo == null)
            {
                // _currentBehaviorId can differ from the finished state's own behavior after a
                // SetBehavior call without interruption.
                newStateInfo = SelectNewStateAtRandom(_currentBehaviorId);
            }

            // CHANGE STATE
            if (newStateInfo != null)
            {
                ChangeState(newStateInfo);
            }
        }
    }

    /// <summary>
    /// Forwards editor gizmo drawing to the current state only.
    /// </summary>
    void OnDrawGizmos()
    {
        if (_currentState != null)
        {
            _currentState.OnDrawGizmos();
        }
    }

    private string GetStateKey(int behaviorId, string stateName)
    {
        return behaviorId + NAME_SEPARATOR + stateName;
    }

    public int GetCurrentBehaviorId()
    {
        return this._currentBehaviorId;
    }

    public string GetCurrentStateName()
    {
        // Stays empty until the first state change.
        return this._currentStateName;
    }
}
