// Stand-in for the Android AdMob plugin (SA_Singleton<AndroidAdMobController>): an interstitial loads
// at once when asked.
using System;
using UnityEngine;

public class SA_Singleton<T> where T : new()
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}

public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
    private bool _isLoaded;

    public event Action OnInterstitialLoaded;
#pragma warning disable CS0067 // Loading never fails here, so this event is never raised.
    public event Action OnInterstitialFailedLoading;
#pragma warning restore CS0067

    public void Init(string bannerId, string interstitialId)
    {
    }

    public void LoadInterstitialAd()
    {
        _isLoaded = true;
        OnInterstitialLoaded?.Invoke();
    }

    public void ShowInterstitialAd()
    {
        if (_isLoaded)
        {
            _isLoaded = false;
            // Only logs a line here, where the plugin shows a full-screen ad over the game.
            Debug.Log("ad: interstitial shown");
        }
    }
}
