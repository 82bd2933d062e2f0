/// <summary>
/// Outcome of a finished game session: time played in seconds, coins and stars won, and whether
/// the result set a record or entered the level's top 100, the level's top place or the city's.
/// </summary>
public class GameSessionResult
{
    public int time;
    public int softCoin;
    public int stars;
    public bool isNewRecord;
    public bool levelTop100;
    public bool levelTop1;
    public bool cityTop1;
}
