using System;
using System.Collections.Generic;

/// <summary>
/// Event with four arguments, used by the error events (code, message, close action, retry
/// actions).
/// </summary>
public class GameEvent<T1, T2, T3, T4>
{
    private readonly List<Action<T1, T2, T3, T4>> handlers = new List<Action<T1, T2, T3, T4>>();

    public void Subscribe(Action<T1, T2, T3, T4> handler)
    {
        handlers.Add(handler);
    }

    public void UnSubscribe(Action<T1, T2, T3, T4> handler)
    {
        int index = handlers.LastIndexOf(handler);
        if (index >= 0)
        {
            handlers.RemoveAt(index);
        }
    }

    public void Call(T1 argument1, T2 argument2, T3 argument3, T4 argument4)
    {
        foreach (Action<T1, T2, T3, T4> handler in handlers.ToArray())
        {
            handler(argument1, argument2, argument3, argument4);
        }
    }
}
