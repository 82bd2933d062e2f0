using System;

/// <summary>
/// The player's game on a level: steps made, when it started and how long it has run, whether it is
/// the player's first game and whether it was continued, and once it ended its result.
/// </summary>
public class GameSession
{
    /// <summary>
    /// Steps made so far; the game counts them up between saves.
    /// </summary>
    public int Steps { get; set; }
    /// <summary>
    /// UTC start of the session.
    /// </summary>
    public DateTime StartTime { get; internal set; }
    public TimeSpan TimeInGame { get; internal set; }
    public bool? IsFirst { get; internal set; }
    public bool IsContinued { get; internal set; }
    public Level RelatedLevel { get; internal set; }
    /// <summary>
    /// Null while the session runs.
    /// </summary>
    public GameSessionResult Result { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        string result = Result != null
            ? $"time {Result.time} s, coins {Result.softCoin}, stars {Result.stars}, record {Result.isNewRecord}"
            : "none";
        return $"Game session: {RelatedLevel?.Name}\nSteps: {Steps}\nStart: {StartTime:u}\nTime in game: {TimeInGame}\n" +
            $"First: {IsFirst}\nContinued: {IsContinued}\nResult: {result}";
    }
}
