/*
 * Drives interstitial and rewarded-video ads on top of the AdMob and Chartboost plugins. Each ad
 * wrapper subscribes to its plugin's loaded and failed events to keep a loaded flag, starts a
 * request in Init, and asks for the next ad right after a show or a failed load. Init creates the
 * Chartboost host object and the rewarded-video wrapper once, then builds and initializes the
 * interstitial list unless ads are disabled. ShowInterstetial shows the first ready ad in that
 * list at most once every seven minutes and stores the time in GamePrefs. A completed rewarded
 * video grants one bomb and one electro.
 */
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine;

namespace Assets.Game.Tools
{
    public static class AdHelper
    {
        /// <summary>
        /// Shared shape for interstitial providers: Init starts loading, and ShowNext shows an ad
        /// only if one is ready and reports whether it did.
        /// </summary>
        private abstract class AdBase
        {
            public abstract void Init();
            public abstract bool ShowNext();
        }

        private class AdmobAd : AdBase
        {
            private bool _isLoaded;

            public override void Init()
            {
                // Removing the handler before adding it keeps it attached once, even if Init runs
                // again on the same instance.
                SA_Singleton<AndroidAdMobController>.instance.OnInterstitialLoaded -= OnAdmobLoaded;
                SA_Singleton<AndroidAdMobController>.instance.OnInterstitialLoaded += OnAdmobLoaded;

                SA_Singleton<AndroidAdMobController>.instance.OnInterstitialFailedLoading -= OnAdmobFailedLoaded;
                SA_Singleton<AndroidAdMobController>.instance.OnInterstitialFailedLoading += OnAdmobFailedLoaded;

                SA_Singleton<AndroidAdMobController>.instance.Init(string.Empty, "ADMOB_INTERSTITIAL_UNIT_ID");
                SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
            }

            public override bool ShowNext()
            {
                if (!_isLoaded)
                {
                    return false;
                }

                SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
                // The flag is cleared before the next load is requested, so ShowNext returns false
                // until the loaded event fires again.
                _isLoaded = false;
                SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
                return true;
            }

            private void OnAdmobLoaded()
            {
                _isLoaded = true;
            }

            private void OnAdmobFailedLoaded()
            {
                // A failed load at once requests another ad, and this repeats for every failure
                // event.
                _isLoaded = false;
                SA_Singleton<AndroidAdMobController>.instance.LoadInterstitialAd();
            }
        }

        private class ChartboostAd : AdBase
        {
            /// <summary>
            /// The plugin events are shared by all locations, so each handler compares the reported
            /// location to this one by reference and ignores the others.
            /// </summary>
            private readonly CBLocation _location;
            private bool _isLoaded;

            public ChartboostAd(CBLocation location)
            {
                _location = location;
            }

            public override void Init()
            {
                Chartboost.didCacheInterstitial -= AdLoaded;
                Chartboost.didCacheInterstitial += AdLoaded;

                Chartboost.didFailToLoadInterstitial -= FailedAdLoaded;
                Chartboost.didFailToLoadInterstitial += FailedAdLoaded;

                // An ad may already be cached for this location, in which case no new request is
                // sent.
                if (Chartboost.hasInterstitial(_location))
                {
                    _isLoaded = true;
                }
                else
                {
                    Chartboost.cacheInterstitial(_location);
                }
            }

            public override bool ShowNext()
            {
                if (!_isLoaded)
                {
                    return false;
                }
                Chartboost.showInterstitial(_location);
                _isLoaded = false;
                Chartboost.cacheInterstitial(_location);
                return true;
            }

            private void FailedAdLoaded(CBLocation location, CBImpressionError error)
            {
                if (!ReferenceEquals(_location, location))
                {
                    return;
                }

                _isLoaded = false;
                Chartboost.cacheInterstitial(_location);
            }

            private void AdLoaded(CBLocation location)
            {
                if (!ReferenceEquals(_location, location))
                {
                    return;
                }
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Not an AdBase and not in the interstitial list; it is reached only through HasVideo and
        /// ShowChartboostVideo.
        /// </summary>
        private class ChartboostVideoAd
        {
            private readonly CBLocation _location;
            /// <summary>
            /// Set by the cache event or by Init when a video is already there, and read by
            /// HasVideo.
            /// </summary>
            public bool IsLoaded;

            public ChartboostVideoAd()
            {
                _location = CBLocation.Default;
            }

            public void Init()
            {
                Chartboost.didFailToLoadRewardedVideo -= FailLoadedVideo;
                Chartboost.didFailToLoadRewardedVideo += FailLoadedVideo;

                Chartboost.didCacheRewardedVideo -= LoadedVideo;
                Chartboost.didCacheRewardedVideo += LoadedVideo;

                Chartboost.didCompleteRewardedVideo -= ShowedVideo;
                Chartboost.didCompleteRewardedVideo += ShowedVideo;
                if (Chartboost.hasRewardedVideo(_location))
                {
                    IsLoaded = true;
                }
                else
                {
                    Chartboost.cacheRewardedVideo(_location);
                }
            }

            public bool ShowNext()
            {
                // Also asks the SDK directly, so a video that is cached while IsLoaded is false
                // still shows; with neither, it requests one and returns false.
                if (!IsLoaded && !Chartboost.hasRewardedVideo(_location))
                {
                    Chartboost.cacheRewardedVideo(_location);
                    return false;
                }
                Chartboost.showRewardedVideo(_location);
                IsLoaded = false;
                Chartboost.cacheRewardedVideo(_location);
                return true;
            }

            private void ShowedVideo(CBLocation location, int rewardCount)
            {
                if (!ReferenceEquals(_location, location))
                {
                    return;
                }

                // The reward is granted when the video completes, not when it starts, and only for
                // this wrapper's location.
                GamePrefs.BombCount++;
                GamePrefs.ElectroCount++;
            }

            private void LoadedVideo(CBLocation location)
            {
                if (!ReferenceEquals(_location, location))
                {
                    return;
                }

                IsLoaded = true;
            }

            private void FailLoadedVideo(CBLocation location, CBImpressionError error)
            {
                if (!ReferenceEquals(_location, location))
                {
                    return;
                }

                IsLoaded = false;
                Chartboost.cacheRewardedVideo(_location);
            }
        }

        private static ChartboostVideoAd _videoAd;
        private static GameObject _chartBoostGameObject;
        private static readonly List<AdBase> _ads = new List<AdBase>();
        private static DateTime _prevShowed;

        /// <summary>
        /// True during the first ten seconds after the last interstitial; because Init loads that
        /// time from prefs, the window also spans a restart.
        /// </summary>
        public static bool IsShowInterstetial { get { return (DateTime.Now - _prevShowed).TotalSeconds < 10; } }

        public static void Init()
        {
            // Restoring the last show time from prefs makes the seven-minute gap hold across
            // sessions.
            _prevShowed = GamePrefs.GetPrevAdsShowTime();

            // The Chartboost host object and the video wrapper are created once per process, so
            // repeated Init calls skip this setup.
            if (_chartBoostGameObject == null)
            {
                _chartBoostGameObject = new GameObject { name = "Chartboost" };
                _chartBoostGameObject.AddComponent<Chartboost>();
                CBExternal.init();
                CBExternal.setGameObjectName(_chartBoostGameObject.name);
                GameObject.DontDestroyOnLoad(_chartBoostGameObject);
            }

            if (_videoAd == null)
            {
                _videoAd = new ChartboostVideoAd();
                _videoAd.Init();
            }

            // Disabled ads stop only interstitials; the rewarded video above is set up regardless.
            if (GamePrefs.IsDisabledAds)
            {
                return;
            }

            // The list is filled only on the first call, so wrappers are not rebuilt and their
            // event handlers are not doubled.
            if (_ads.Count == 0)
            {
                _ads.Add(new AdmobAd());
                foreach (var ad in _ads)
                {
                    ad.Init();
                }
            }
        }

        public static void ShowInterstetial()
        {
            if (GamePrefs.IsDisabledAds)
            {
                return;
            }
            // For example, if the last show was five minutes ago the call returns at once; at
            // seven minutes or more, the list is tried in order.
            if ((DateTime.Now - _prevShowed).TotalMinutes < 7)
            {
                return;
            }
            for (int a = 0; a < _ads.Count; a++)
            {
                if (_ads[a].ShowNext())
                {
                    // The time is read back from prefs, so the field matches the stored value that
                    // Init will load next session.
                    GamePrefs.UpdatePrevAdsShowTime();
                    _prevShowed = GamePrefs.GetPrevAdsShowTime();
                    return;
                }
            }
        }

        public static bool HasVideo()
        {
            // False until Init has created the wrapper and a video is reported as cached.
            return _videoAd != null && _videoAd.IsLoaded;
        }

        public static bool ShowChartboostVideo()
        {
            // Needs Init first, since _videoAd is null until then.
            return _videoAd.ShowNext();
        }
    }
}
