// Stand-in for the Chartboost ad SDK (namespace ChartboostSDK): an ad is cached at once, and a shown
// rewarded video completes at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public enum CBImpressionError
    {
    }

    public static class CBExternal
    {
        /// <summary>
        /// This does nothing here, where the real call starts the SDK.
        /// </summary>
        public static void init()
        {
        }

        public static void setGameObjectName(string name)
        {
        }
    }

    public class Chartboost : MonoBehaviour
    {
        private static readonly HashSet<CBLocation> _interstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> _videos = new HashSet<CBLocation>();

#pragma warning disable CS0067 // Loading never fails here, so the failure events are never raised.
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
#pragma warning restore CS0067
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static bool hasInterstitial(CBLocation location)
        {
            return _interstitials.Contains(location);
        }

        public static void cacheInterstitial(CBLocation location)
        {
            _interstitials.Add(location);
            didCacheInterstitial?.Invoke(location);
        }

        public static void showInterstitial(CBLocation location)
        {
            if (_interstitials.Remove(location))
            {
                Debug.Log("ad: interstitial shown");
            }
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return _videos.Contains(location);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            _videos.Add(location);
            didCacheRewardedVideo?.Invoke(location);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (_videos.Remove(location))
            {
                Debug.Log("ad: rewarded video shown");
                // The reward is always 1 here, whereas the real SDK reports the amount configured
                // for the reward.
                didCompleteRewardedVideo?.Invoke(location, 1);
            }
        }
    }
}
