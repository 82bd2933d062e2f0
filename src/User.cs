/// <summary>
/// The player's account as the server last sent it: name and avatar, resources, tutorial state,
/// where the player is (in a city, on a move or in a game), whether the daily bonus is waiting, and
/// the totals of stars, cities and steps.
/// </summary>
public class User
{
    public string Name { get; internal set; }
    public string Image { get; internal set; }
    public string ImageHash { get; internal set; }
    public int Energy { get; internal set; }
    public int SoftCoin { get; internal set; }
    /// <summary>
    /// Gems. Settable so that a spend shows before the next user reload.
    /// </summary>
    public int HardCoin { get; set; }
    public int TutorialStep { get; internal set; }
    public bool IsTutorialCompleted { get; internal set; }
    public bool InCity { get; internal set; }
    public bool InMove { get; internal set; }
    public bool InGame { get; internal set; }
    public bool DailyBonus { get; internal set; }
    /// <summary>
    /// Null when the server sent no progress.
    /// </summary>
    public UserProgress Progress { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        string progress = Progress != null
            ? $"stars {Progress.stars}, cities {Progress.city}, steps {Progress.steps}"
            : "none";
        return $"User: {Name}\nEnergy: {Energy}\nSoft coins: {SoftCoin}\nHard coins: {HardCoin}\n" +
            $"Tutorial: step {TutorialStep}, completed {IsTutorialCompleted}\n" +
            $"In city: {InCity}, in move: {InMove}, in game: {InGame}\nDaily bonus: {DailyBonus}\nProgress: {progress}";
    }
}
