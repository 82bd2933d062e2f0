/// <summary>
/// A player's totals as the server counts them: stars won, cities visited and steps made. Each is
/// null when the server leaves it out.
/// </summary>
public class UserProgress
{
    public int? stars;
    public int? city;
    public int? steps;
}
