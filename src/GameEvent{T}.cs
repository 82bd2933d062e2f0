using System;
using System.Collections.Generic;

/// <summary>
/// Event with one argument. It takes handlers that read the argument and handlers that do not
/// (CameraController listens to onModalWindowClose with a parameterless method); Call reaches both,
/// in the order they subscribed.
/// </summary>
public class GameEvent<T>
{
    private readonly List<Delegate> handlers = new List<Delegate>();

    public void Subscribe(Action<T> handler)
    {
        handlers.Add(handler);
    }

    public void Subscribe(Action handler)
    {
        handlers.Add(handler);
    }

    public void UnSubscribe(Action<T> handler)
    {
        Remove(handler);
    }

    public void UnSubscribe(Action handler)
    {
        Remove(handler);
    }

    public void Call(T argument)
    {
        foreach (Delegate handler in handlers.ToArray())
        {
            if (handler is Action<T> withArgument)
            {
                withArgument(argument);
            }
            else
            {
                ((Action)handler)();
            }
        }
    }

    /// <summary>
    /// Removes the last subscription equal to the handler (same method, same object).
    /// </summary>
    private void Remove(Delegate handler)
    {
        int index = handlers.LastIndexOf(handler);
        if (index >= 0)
        {
            handlers.RemoveAt(index);
        }
    }
}
