/*
 * Delays game events by one frame and dispatches them to typed listeners. Raise queues an event,
 * LateUpdate moves the queue into the dispatch list, and the next Update calls the multicast
 * delegate registered for each event's type. All state is static, so listeners and queued events
 * are shared by every instance, and nothing is delivered unless an EventManager component is
 * running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseEvent
{
    public GameEventTypes TypeEvent;
    public BaseEvent(GameEventTypes _typeEvent)
    {
        TypeEvent = _typeEvent;
    }
}

public class InputEvent : BaseEvent
{
    public PlayerInput input;
    public InputEvent(GameEventTypes _typeEvent, PlayerInput _input) : base(_typeEvent)
    {
        input = _input;
    }
}

public class EventManager : MonoBehaviour
{
    //### static ################################################

    private static List<BaseEvent> m_eventToCall = new List<BaseEvent>();
    private static List<BaseEvent> m_eventCall = new List<BaseEvent>();

    private delegate void EventDelegate(BaseEvent e);
    private static Dictionary<GameEventTypes, EventDelegate> delegates = new Dictionary<GameEventTypes, EventDelegate>();

    /// <summary>
    /// Maps each pair of event type and caller delegate to its wrapper, which blocks duplicate
    /// registration and lets RemoveListener find the wrapper to subtract.
    /// </summary>
    private static Dictionary<KeyValuePair<GameEventTypes, Delegate>, EventDelegate> delegateLookup = new Dictionary<KeyValuePair<GameEventTypes, Delegate>, EventDelegate>();
    public delegate void EventDelegate<T>(T e) where T : BaseEvent;


    //### MonoBehaviour ################################################

    private void Update()
    {
        foreach (BaseEvent e in m_eventCall)
        {
            EventDelegate currentDelegate;
            if (delegates.TryGetValue(e.TypeEvent, out currentDelegate))
            {
                // Events raised by a handler go to m_eventToCall, not this list, so the loop's
                // list does not change while it runs.
                currentDelegate(e);
            }
        }
        m_eventCall.Clear();
    }

    void LateUpdate()
    {
        m_eventCall.AddRange(m_eventToCall);
        m_eventToCall.Clear();
    }
    public static void AddListener<T>(GameEventTypes eventType, EventDelegate<T> del) where T : BaseEvent
    {
        // Early-out if we've already registered this delegate
        KeyValuePair<GameEventTypes, Delegate> kv = new KeyValuePair<GameEventTypes, Delegate>(eventType, del);
        if (delegateLookup.ContainsKey(kv))
        {
            return;
        }

        // Create a new non-generic delegate which calls our generic one.
        // This is the delegate we actually invoke.
        EventDelegate internalDelegate = (e) => del(e as T);
        delegateLookup[kv] = internalDelegate;

        EventDelegate tempDel;
        if (delegates.TryGetValue(eventType, out tempDel))
        {
            // Combines into the multicast delegate, so listeners run in the order they registered.
            delegates[eventType] = tempDel += internalDelegate;
        }
        else
        {
            delegates[eventType] = internalDelegate;
        }
    }

    public static void RemoveListener<T>(GameEventTypes eventType, EventDelegate<T> del) where T : BaseEvent
    {
        EventDelegate internalDelegate;
        KeyValuePair<GameEventTypes, Delegate> kv = new KeyValuePair<GameEventTypes, Delegate>(eventType, del);
        if (delegateLookup.TryGetValue(kv, out internalDelegate))
        {
            EventDelegate tempDel;
            if (delegates.TryGetValue(eventType, out tempDel))
            {
                tempDel -= internalDelegate;
                // Removing the last listener leaves null, so the key is dropped rather than stored
                // as null.
                if (tempDel == null)
                {
                    delegates.Remove(eventType);
                }
                else
                {
                    delegates[eventType] = tempDel;
                }
            }

            delegateLookup.Remove(kv);
        }
    }

    public static void Raise(BaseEvent e)
    {
        m_eventToCall.Add(e);
    }
}
