// Stand-in for the mobile ads SDK's ad request (GoogleMobileAds.Api.AdRequest): built empty, it carries nothing.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
