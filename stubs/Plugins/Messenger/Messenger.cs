// Stand-in of the Messenger event bus: listeners kept by event name, with 0 to 3 typed arguments.
// Plain replacement so the game's AddListener/RemoveListener/Broadcast/Cleanup calls run here.
using System;
using System.Collections.Generic;

public static class Messenger
{
    static readonly Dictionary<string, Delegate> s_Events = new Dictionary<string, Delegate>();

    static void Add(string eventType, Delegate listener)
    {
        Delegate current;
        if (s_Events.TryGetValue(eventType, out current) && current != null && current.GetType() != listener.GetType())
        {
            // A listener whose signature differs from the event's listeners throws
            // InvalidOperationException here, where the library Messenger throws its own
            // ListenerException, so code that catches that type does not catch this.
            throw new InvalidOperationException("Listener for \"" + eventType + "\" has signature " + listener.GetType().Name
                + " but the event's listeners have " + current.GetType().Name + ".");
        }
        s_Events[eventType] = Delegate.Combine(current, listener);
    }

    static void Remove(string eventType, Delegate listener)
    {
        Delegate current;
        // Removing a listener from an event that has none returns quietly here, whereas the
        // library Messenger throws a ListenerException for an event type it does not know.
        if (!s_Events.TryGetValue(eventType, out current))
            return;
        current = Delegate.Remove(current, listener);
        if (current == null)
            s_Events.Remove(eventType);
        else
            s_Events[eventType] = current;
    }

    static T Listeners<T>(string eventType) where T : class
    {
        Delegate current;
        if (!s_Events.TryGetValue(eventType, out current))
            return null;
        T typed = current as T;
        if (typed == null)
        {
            throw new InvalidOperationException("Broadcast of \"" + eventType + "\" as " + typeof(T).Name
                + " does not match its listeners' " + current.GetType().Name + ".");
        }
        return typed;
    }

    public static void AddListener(string eventType, Action handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Action<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Action<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Action handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Action<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType)
    {
        Action listeners = Listeners<Action>(eventType);
        if (listeners != null)
            listeners();
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Action<T> listeners = Listeners<Action<T>>(eventType);
        if (listeners != null)
            listeners(arg1);
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Action<T, U> listeners = Listeners<Action<T, U>>(eventType);
        if (listeners != null)
            listeners(arg1, arg2);
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        Action<T, U, V> listeners = Listeners<Action<T, U, V>>(eventType);
        if (listeners != null)
            listeners(arg1, arg2, arg3);
    }

    // Forgets every listener, e.g. when the helper object goes away.
    public static void Cleanup()
    {
        s_Events.Clear();
    }
}
