// Stand-in for the ad network (not the real one): it keeps whether the banner shows and whether an
// interstitial is loaded, and prints what it shows. See README.md.
using System;

public static class AdNetwork
{
    public static bool bannerShown;
    public static bool interstitialLoaded;

    public static void ShowBanner()
    {
        bannerShown = true;
        Console.WriteLine("[ads] banner shown");
    }

    public static void HideBanner()
    {
        bannerShown = false;
        Console.WriteLine("[ads] banner hidden");
    }

    public static void LoadInterstitial()
    {
        interstitialLoaded = true;
        Console.WriteLine("[ads] interstitial loaded");
    }

    public static void ShowInterstitial()
    {
        interstitialLoaded = false;
        Console.WriteLine("[ads] interstitial shown");
    }
}
