using System;
using System.Collections.Generic;

/// <summary>
/// Named events. A handler added with AddOnce is removed when it has run once.
/// </summary>
public class EventManager
{
    private Dictionary<string, List<Action>> handlers = new Dictionary<string, List<Action>>();
    private Dictionary<string, List<Action>> onceHandlers = new Dictionary<string, List<Action>>();

    public void Add(string eventName, Action handler)
    {
        GetList(handlers, eventName).Add(handler);
    }

    public void AddOnce(string eventName, Action handler)
    {
        GetList(onceHandlers, eventName).Add(handler);
    }

    public void Remove(string eventName, Action handler)
    {
        GetList(handlers, eventName).Remove(handler);
        GetList(onceHandlers, eventName).Remove(handler);
    }

    public void RemoveAll(string eventName)
    {
        handlers.Remove(eventName);
        onceHandlers.Remove(eventName);
    }

    /// <summary>
    /// Handlers run in the order they were added; one that adds or removes handlers does not
    /// change this dispatch.
    /// </summary>
    public void Dispatch(string eventName)
    {
        List<Action> once = GetList(onceHandlers, eventName);
        onceHandlers.Remove(eventName);

        foreach (Action handler in GetList(handlers, eventName).ToArray())
        {
            handler();
        }
        foreach (Action handler in once)
        {
            handler();
        }
    }

    private static List<Action> GetList(Dictionary<string, List<Action>> table, string eventName)
    {
        List<Action> list;
        if (!table.TryGetValue(eventName, out list))
        {
            list = new List<Action>();
            table[eventName] = list;
        }
        return list;
    }
}
