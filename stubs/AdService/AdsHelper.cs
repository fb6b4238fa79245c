// Stand-in for the ad service's client AlnoZa.Utils.AdsHelper: the ad parameters, the banner links and the banner
// control. The ad service can't be had here, so it serves no ads: no parameters are fetched, no link is given and
// the banner shows nothing.
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    public static class AdsHelper
    {
        /// <summary>A banner's link as the ad service gives it.</summary>
        public class CommonAdsUrl
        {
        }

        /// <summary>The banner links of the ad service: there are none.</summary>
        public static class AdvanceApiHelper
        {
            public static CommonAdsUrl GetProgramMediaSourceLink() { return null; }

            public static CommonAdsUrl GetProgramMediaSourceLinkDelayed() { return null; }

            public static CommonAdsUrl GetNextProgramMediaSourceLink() { return null; }
        }

        /// <summary>The banner above the list: it shows no ad.</summary>
        public class WebBanner : Control
        {
            public int UpdateBanner(CommonAdsUrl url, out string message, bool wait)
            {
                message = "No ads are served";
                return -1;
            }

            public void CloseBanner() { Visible = false; }
        }

        /// <summary>Reads the ad parameters from the ad service: none are served.</summary>
        public static void getAdsParams() { }
    }
}
