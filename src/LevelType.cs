/// <summary>
/// Kind of puzzle a level is played as; the server sends the name. The int value goes to the analytics tracker.
/// </summary>
public enum LevelType
{
    ROTATE,
    SWITCH,
    SLIDE,
    CLASSIC,
    CLASSIC_WITHOUT_ROTATE,
    Training
}
