/*
 * Static event hubs keyed by EventType, holding one multicast delegate per key for listeners
 * taking zero to three arguments. Each generic class keeps its own dictionary per set of type
 * arguments, so an event invoked through EventManager<int> reaches only listeners added through
 * EventManager<int> under the same EventType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EventManager
{
    /// <summary>
    /// A key stays once added, even after all its listeners are removed and the value drops to
    /// null.
    /// </summary>
    private static readonly Dictionary<EventType, Action> EventDictionary = new();

    public static void AddListener(EventType type, Action action)
    {
        if (!EventDictionary.ContainsKey(type))
        {
            // The entry starts as null so the += below combines onto it. Adding the same action
            // twice makes it run twice per Invoke.
            EventDictionary.Add(type, null);
        }

        EventDictionary[type] += action;
    }

    public static void RemoveListener(EventType type, Action action)
    {
        // Removing from a missing or emptied key does nothing, and removing an action that was
        // never added leaves the delegate unchanged.
        if (EventDictionary.ContainsKey(type) && EventDictionary[type] != null)
        {
            EventDictionary[type] -= action;
        }
    }

    public static void Invoke(EventType type)
    {
        // With no entry this does nothing and logs nothing, unlike the generic versions.
        if (EventDictionary.ContainsKey(type))
        {
            EventDictionary[type]?.Invoke();
        }
    }
}

public static class EventManager<T> 
{
    private static readonly Dictionary<EventType, Action<T>> EventDictionary = new();

    public static void AddListener(EventType type, Action<T> action)
    {
        if (!EventDictionary.ContainsKey(type))
        {
            EventDictionary.Add(type, null);
        }

        EventDictionary[type] += action;
    }

    public static void RemoveListener(EventType type, Action<T> action)
    {
        if (EventDictionary.ContainsKey(type) && EventDictionary[type] != null)
        {
            EventDictionary[type] -= action;
        }
    }

    public static void Invoke(EventType type, T arg1)
    {
        if (EventDictionary.ContainsKey(type))
        {
            EventDictionary[type]?.Invoke(arg1);
        }
        else
        {
            // Warns only when the key was never added. A key whose listeners were all removed
            // stays silent.
            Debug.LogWarning("No listener registered for event [" + type + "]");
        }
    }
}

public static class EventManager<T, U>
{
    private static readonly Dictionary<EventType, Action<T, U>> EventDictionary = new();

    public static void AddListener(EventType type, Action<T, U> action)
    {
        if (!EventDictionary.ContainsKey(type))
        {
            EventDictionary.Add(type, null);
        }

        EventDictionary[type] += action;
    }

    public static void RemoveListener(EventType type, Action<T, U> action)
    {
        if (EventDictionary.ContainsKey(type) && EventDictionary[type] != null)
        {
            EventDictionary[type] -= action;
        }
    }

    public static void Invoke(EventType type, T arg1, U arg2)
    {
        if (EventDictionary.ContainsKey(type))
        {
            // Listeners run in the order they were added, each receiving both arguments.
            EventDictionary[type]?.Invoke(arg1, arg2);
        }
        else
        {
            Debug.LogWarning("No listener registered for event [" + type + "]");
        }
    }
}

public static class EventManager<T, U, V>
{
    private static readonly Dictionary<EventType, Action<T, U, V>> EventDictionary = new();

    public static void AddListener(EventType type, Action<T, U, V> action)
    {
        if (!EventDictionary.ContainsKey(type))
        {
            EventDictionary.Add(type, null);
        }

        EventDictionary[type] += action;
    }

    public static void RemoveListener(EventType type, Action<T, U, V> action)
    {
        if (EventDictionary.ContainsKey(type) && EventDictionary[type] != null)
        {
            EventDictionary[type] -= action;
        }
    }

    public static void Invoke(EventType type, T arg1, U arg2, V arg3)
    {
        if (EventDictionary.ContainsKey(type))
        {
            EventDictionary[type]?.Invoke(arg1, arg2, arg3);
        }
        else
        {
            Debug.LogWarning("No listener registered for event [" + type + "]");
        }
    }
}
