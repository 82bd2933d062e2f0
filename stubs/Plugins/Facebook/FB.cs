// Stand-in for the social network SDK's entry point (Facebook.Unity.FB): a feed share is logged and answered as done.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            Console.Error.WriteLine("[Share stand-in] Feed share: " + linkName + " | " + linkCaption + " | " + linkDescription + " | " + link);
            if (callback != null)
            {
                callback(new ShareResult());
            }
        }
    }
}
