/// <summary>
/// Pairs a profile with the constructor's IsNew flag; userCity stays null until it is set
/// separately.
/// </summary>
[System.Serializable]
public class UserAuthorization {

    public UserAuthorization(bool isNew, UserProfile user) {
        IsNew = isNew;
        userProfile = user;
    }

    public bool IsNew { get; set; }
    public UserProfile userProfile { get; set; }
    public UserCity userCity { get; set; }
}
