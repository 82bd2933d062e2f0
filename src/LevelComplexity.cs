/// <summary>
/// Complexity of a level; the server sends the name.
/// </summary>
public enum LevelComplexity
{
    EASY,
    MIDDLE,
    HARD
}
