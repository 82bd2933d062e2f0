/// <summary>
/// The best player of a city or a level as the server names it: display name and avatar with the
/// MD5 of its bytes. Field names are those of the wire object.
/// </summary>
public class BestUser
{
    public string name;
    public string image;
    public string imageHash;
}
