using System;

/// <summary>
/// Thrown by ServerInteractionScript.DeserializeServerResponse when the server answers with an error
/// message; the error has already been reported through EventManager.onHttpError by then.
/// </summary>
public class ServerInteractionException : Exception
{
    /// <summary>
    /// The server's own text went to onHttpError; this names the failure for logs and catch blocks.
    /// </summary>
    public override string Message => "The game server answered with an error.";
}
