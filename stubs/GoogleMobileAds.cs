// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): ads are not shown, what would be shown is printed.
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        private bool mVisible;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        // A loaded banner starts shown.
        public void LoadAd(AdRequest request) { SetVisible(true); }
        public void Show() { SetVisible(true); }
        public void Hide() { SetVisible(false); }

        private void SetVisible(bool visible)
        {
            if (mVisible == visible) return;
            mVisible = visible;
            Console.Out.WriteLine(visible ? "[ad] banner shown" : "[ad] banner hidden");
        }
    }

    public class InterstitialAd
    {
        private bool mLoaded;

        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { mLoaded = true; }
        public bool IsLoaded() { return mLoaded; }

        // The ad is shown and closed at once; it has to be loaded again.
        public void Show()
        {
            if (!mLoaded) return;
            Console.Out.WriteLine("[ad] interstitial shown");
            mLoaded = false;
            if (AdClosed != null) AdClosed(this, EventArgs.Empty);
        }
    }
}
