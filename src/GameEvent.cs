using System;
using System.Collections.Generic;

/// <summary>
/// Event without arguments. Handlers run in the order they subscribed; a handler may subscribe
/// twice and then runs twice, like a C# event.
/// </summary>
public class GameEvent
{
    private readonly List<Action> handlers = new List<Action>();

    public void Subscribe(Action handler)
    {
        handlers.Add(handler);
    }

    /// <summary>
    /// Removes the last subscription of the same method on the same object; an unknown handler
    /// changes nothing.
    /// </summary>
    public void UnSubscribe(Action handler)
    {
        int index = handlers.LastIndexOf(handler);
        if (index >= 0)
        {
            handlers.RemoveAt(index);
        }
    }

    /// <summary>
    /// Calls a copy of the list, so a handler may subscribe or unsubscribe while the event runs.
    /// </summary>
    public void Call()
    {
        foreach (Action handler in handlers.ToArray())
        {
            handler();
        }
    }
}
