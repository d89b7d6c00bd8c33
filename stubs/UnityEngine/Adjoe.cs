// Stand-in for the adjoe SDK (io.adjoe.sdk), an outside service: Init succeeds at once (or fails when a test
// sets InitFails), the ad-free offerwall can be shown once initialized (recorded), and the reward query answers
// that the daily ad-free reward has not been reached (a test may change both answers).
using System;

namespace io.adjoe.sdk
{
    public class AdjoeRewardResponse
    {
        public bool HasReachedDailyAdFreeReward { get; internal set; }
    }

    public class AdjoeRewardResponseError
    {
        public Exception Exception { get; internal set; }
    }

    public static class Adjoe
    {
        static bool _initialized;
        /// <summary>Stand-in switches and record for tests (reset by Host.Reset).</summary>
        public static bool InitFails, OfferwallAvailable = true, DailyAdFreeRewardReached;
        public static string ApiKey;
        public static int OfferwallShownCount;

        static Adjoe() { UnityEngine.Host.OnReset += () => { _initialized = InitFails = DailyAdFreeRewardReached = false; OfferwallAvailable = true; ApiKey = null; OfferwallShownCount = 0; }; }

        public static void Init(string apiKey, Action onSuccess, Action<Exception> onError)
        {
            ApiKey = apiKey;
            if (InitFails || string.IsNullOrEmpty(apiKey)) { onError?.Invoke(new Exception("adjoe initialisation failed")); return; }
            _initialized = true;
            onSuccess?.Invoke();
        }

        public static bool IsInitialized() => _initialized;

        public static bool CanShowAdFreeOfferwall() => _initialized && OfferwallAvailable;

        public static void ShowAdFreeOfferwall() { if (CanShowAdFreeOfferwall()) OfferwallShownCount++; }

        public static void RequestAdFreeRewards(Action<AdjoeRewardResponse> onSuccess, Action<AdjoeRewardResponseError> onError)
        {
            if (!_initialized) onError?.Invoke(new AdjoeRewardResponseError { Exception = new InvalidOperationException("adjoe not initialized") });
            else onSuccess?.Invoke(new AdjoeRewardResponse { HasReachedDailyAdFreeReward = DailyAdFreeRewardReached });
        }
    }
}
