// Stand-in for Unity Ads: initialising makes it ready, and a shown video is watched to its end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public class State
        {
            public bool initialized;
            /// <summary>How the viewer ends a video; a test may choose another for its play.</summary>
            public ShowResult result = ShowResult.Finished;
        }

        public static State state => Engine.State<State>();
        public static bool isInitialized => state.initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            state.initialized = true;
            Debug.Log("Unity Ads: ready");
        }

        public static void Show(ShowOptions options)
        {
            Debug.Log("Unity Ads: video played, " + state.result);
            options.resultCallback?.Invoke(state.result);
        }
    }
}
