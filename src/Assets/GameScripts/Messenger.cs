/*
 * A string-keyed event bus. AddListener, for listeners taking zero, one or two arguments, stores
 * one combined multicast delegate per message name in the shared MessengerInternal.eventTable.
 * Broadcast looks up that delegate and invokes it at once, on the caller's thread. The first
 * listener of a name fixes its delegate type, and later listeners of another type are refused with
 * an error. A missing listener is logged only in REQUIRE_LISTENER mode, but a broadcast whose
 * argument types don't match is always logged and runs nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//! Whether a broadcast expects at least one listener (a missing listener is logged as an error).
public enum MessengerMode
{
    REQUIRE_LISTENER,
    DONT_REQUIRE_LISTENER,
}

//! The listeners of all arities, by message name; listeners run synchronously in the order they were added.
static internal class MessengerInternal
{
    static public readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    static public void AddListener(string eventType, Delegate listener)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        // Delegate.Combine throws when the two delegate types differ, so a listener with another
        // signature is refused here instead. For example, an Action<int> is refused on a name that
        // already holds an Action<string>.
        if (null != d && d.GetType() != listener.GetType())
        {
            Debug.LogError("Messenger: listener for " + eventType + " has type " + listener.GetType().Name
                           + " but the message has " + d.GetType().Name);
            return;
        }
        // Combine with a null d returns the listener itself, so the first listener creates the
        // entry. Adding the same handler twice makes it run twice.
        eventTable[eventType] = Delegate.Combine(d, listener);
    }

    static public T GetListeners<T>(string eventType, MessengerMode mode) where T : class
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
        {
            if (MessengerMode.REQUIRE_LISTENER == mode)
                Debug.LogError("Messenger: no listener for " + eventType);
            return null;
        }
        // The cast gives null when the stored delegate is not exactly T, for example a
        // one-argument broadcast on a name whose listeners take none.
        T callback = d as T;
        if (null == callback)
            Debug.LogError("Messenger: broadcast of " + eventType + " does not match its listeners' type " + d.GetType().Name);
        return callback;
    }
}

static public class Messenger
{
    static public void AddListener(string eventType, Action handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    //! Clears the listeners of every message, of all arities.
    static public void RemoveAllListener()
    {
        MessengerInternal.eventTable.Clear();
    }

    static public void Broadcast(string eventType, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
    {
        Action callback = MessengerInternal.GetListeners<Action>(eventType, mode);
        // If a listener throws, the exception reaches the broadcaster and the listeners after it
        // in the invocation list don't run.
        if (null != callback)
            callback();
    }
}

/// <summary>
/// Every closed Messenger&lt;T&gt; is a separate static class, but all of them share the one
/// non-generic table.
/// </summary>
static public class Messenger<T>
{
    static public void AddListener(string eventType, Action<T> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    static public void Broadcast(string eventType, T arg1, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
    {
        Action<T> callback = MessengerInternal.GetListeners<Action<T>>(eventType, mode);
        if (null != callback)
            callback(arg1);
    }
}

static public class Messenger<T, U>
{
    static public void AddListener(string eventType, Action<T, U> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
    {
        Action<T, U> callback = MessengerInternal.GetListeners<Action<T, U>>(eventType, mode);
        if (null != callback)
            callback(arg1, arg2);
    }
}
