// Stand-in for the in-app billing SDK's store extension provider (UnityEngine.Purchasing.IExtensionProvider); the game only keeps it.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
    }
}
