// Stand-in for the ads plug-in (GoogleMobileAds.Api): no ad network here, so each call prints one
// "[ads] ..." line, and a shown interstitial is closed at once as a user would close it.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request) { Console.WriteLine("[ads] banner loaded"); }
        public void Show() { Console.WriteLine("[ads] banner shown"); }
        public void Hide() { Console.WriteLine("[ads] banner hidden"); }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> AdClosed;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Console.WriteLine("[ads] interstitial loaded");
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Destroy()
        {
            Console.WriteLine("[ads] interstitial destroyed");
        }

        public void Show()
        {
            Console.WriteLine("[ads] interstitial shown");
            if (AdClosed != null)
            {
                // AdClosed fires inside Show, before Show returns; the real plug-in raises it only
                // when the user closes the ad.
                AdClosed(this, EventArgs.Empty);
            }
        }
    }
}
