// Stand-in for the social network SDK's result callback type (Facebook.Unity.FacebookDelegate<T>).
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);
}
