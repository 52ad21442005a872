/*
 * Wraps the ad services behind one instance: an AdMob bottom banner and an interstitial, both
 * created and requested in the constructor, plus Unity Ads videos whose finished views grant coins
 * through DataManager. CreateInstance must run before GetInstance, which otherwise returns null.
 * After every close, the interstitial requests its next ad, so ShowFrontAd usually finds one
 * loaded.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdManager
{
    private static AdManager _instance;
    private BannerView bannerView;
    private InterstitialAd interstitial;

    AdManager()
    {
        InitBanner();
        InitFrontAd();
    }
    public static void CreateInstance()
    {
        // Only the first call constructs; later calls keep the existing instance and its ads.
        if (_instance == null)
            _instance = new AdManager();
    }
    public static AdManager GetInstance()
    {
        return _instance;
    }
    void InitBanner()
    {
        // Built and requested even in the editor, because only Show, Hide and LoadFrontAd check
        // Application.isEditor.
        bannerView = new BannerView("YOUR_ADMOB_BANNER_UNIT_ID", AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }
    void InitFrontAd()
    {
        interstitial = new InterstitialAd("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
        LoadFrontAd();
        interstitial.AdClosed += CloseFrontAd;
    }
    public void ShowBanner()
    {
        if (Application.isEditor == true)
            return;

        bannerView.Show();
    }
    public void HideBanner()
    {
        if (Application.isEditor == true)
            return;

        bannerView.Hide();
    }
    public void ShowFrontAd()
    {
        if (Application.isEditor == true)
            return;

        // When no ad is ready, this call starts a new request instead and shows nothing.
        if (interstitial.IsLoaded())
            interstitial.Show();
        else
            LoadFrontAd();
    }
    public bool IsReadyUnityAds()
    {
        return Advertisement.IsReady();
    }
    public void ShowUnityAd(Action<ShowResult> callback)
    {
        ShowOptions options = new ShowOptions();
        // The caller's callback is added first, so it runs before OnFinishUnityAd grants the
        // reward; if Advertisement is not ready, neither one is ever called.
        options.resultCallback += callback;
        options.resultCallback += OnFinishUnityAd;
        if (Advertisement.IsReady())
        {
            Advertisement.Show(null, options);
        }
    }
    private void OnFinishUnityAd(ShowResult result)
    {
        // Skipped or failed views grant nothing; a finished one stores the current UTC tick count,
        // adds 100 coins and saves both locally and to the cloud.
        if (result == ShowResult.Finished)
        {
            PlayerPrefs.SetString("LastVieoPlayTime", DateTime.UtcNow.Ticks.ToString());
            DataManager.Instance.IncreaseCoin(100);
            DataManager.Instance.SaveGame();
        }
    }
    private void CloseFrontAd(System.Object sender, EventArgs args)
    {
        LoadFrontAd();
    }
    private void LoadFrontAd()
    {
        if (Application.isEditor == true)
            return;

        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }
}
