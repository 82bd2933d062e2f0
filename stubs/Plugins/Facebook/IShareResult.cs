// Stand-in for the social network SDK's share result interface (Facebook.Unity.IShareResult).
namespace Facebook.Unity
{
    public interface IShareResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }
}
