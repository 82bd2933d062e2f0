// Stand-in for the social network SDK's share result: a share that was done, without error.
namespace Facebook.Unity
{
    internal sealed class ShareResult : IShareResult
    {
        public string Error { get; } = null;
        public bool Cancelled { get; } = false;
    }
}
