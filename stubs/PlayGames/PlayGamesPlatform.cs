// Stand-in for Google Play Games: sign-in, achievements and leaderboards, one platform per play.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ILocalUser
    {
        bool authenticated;
        readonly HashSet<string> unlocked = new HashSet<string>();
        readonly Dictionary<string, long> best = new Dictionary<string, long>();
        /// <summary>Whether the user accepts the sign-in; a test may refuse it for its play.</summary>
        public bool acceptSignIn = true;

        /// <summary>
        /// The platform belongs to the current play and is made anew after Engine.Play clears
        /// state. The real Instance is a single platform for the app's life.
        /// </summary>
        public static PlayGamesPlatform Instance => Engine.State<PlayGamesPlatform>();

        /// <summary>Makes this Social's platform.</summary>
        public static void Activate() => Social.localUser = Instance;

        public void Authenticate(Action<bool> callback)
        {
            authenticated = acceptSignIn;
            Debug.Log("Play Games: " + (authenticated ? "signed in" : "sign-in refused"));
            // The callback runs at once, inside Authenticate, with no sign-in screen. Real Play
            // Games answers later, asynchronously.
            callback(authenticated);
        }

        public bool IsAuthenticated() => authenticated;

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            if (authenticated && unlocked.Add(achievementId))
            {
                Debug.Log("Play Games: achievement " + achievementId + " unlocked");
            }
            callback(authenticated);
        }

        public void ShowAchievementsUI() => Debug.Log("Play Games: achievements shown: " + string.Join(", ", unlocked));

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated)
            {
                best[board] = Math.Max(score, best.GetValueOrDefault(board));
                Debug.Log($"Play Games: {score} reported to {board}");
            }
            callback(authenticated);
        }

        public void ShowLeaderboardUI(string board) => Debug.Log($"Play Games: leaderboard {board} shown, best {best.GetValueOrDefault(board)}");
    }
}
