// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network; a shown ad always plays to
// its end at once.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();

        public static void Initialize(string gameId, bool testMode)
        {
        }

        public static void AddListener(IUnityAdsListener listener)
        {
            listeners.Add(listener);
        }

        public static void Show(string placementId)
        {
            Debug.Log("Ad shown: " + placementId);
            foreach (IUnityAdsListener listener in listeners.ToArray())
            {
                // A destroyed listener (a scene that was unloaded) hears nothing.
                if (listener is Object obj && obj == null)
                    continue;
                listener.OnUnityAdsDidStart(placementId);
                listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
            }
        }
    }
}
