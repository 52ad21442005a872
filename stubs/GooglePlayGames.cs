// Stand-in for Google Play Games services (GooglePlayGames): one local player (env PLAY_GAMES_PLAYER_ID), printed reports, a file as cloud save.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames
{
    public static class PlayGamesService
    {
        public static string UserId { get; private set; } = "";
        public static List<long> ReportedScores { get; } = new List<long>();
        public static Dictionary<string, int> ReportedProgress { get; } = new Dictionary<string, int>();

        // Signs in the player of PLAY_GAMES_PLAYER_ID ("local-player" when unset); an empty id fails.
        public static void Authenticate(Action<bool> callback)
        {
            // Sign-in here needs no network or user action and fails only for an empty id, while
            // the real service can fail or be cancelled.
            UserId = Environment.GetEnvironmentVariable("PLAY_GAMES_PLAYER_ID") ?? "local-player";
            if (callback != null) callback(UserId.Length > 0);
        }

        public static void ReportScore(long score)
        {
            Console.Out.WriteLine("[playgames] leaderboard " + score);
            ReportedScores.Add(score);
        }

        public static void ReportProgress(string achievementId, int progress)
        {
            Console.Out.WriteLine("[playgames] achievement " + achievementId + " " + progress);
            ReportedProgress[achievementId] = progress;
        }

        public static void SaveToCloud(byte[] data)
        {
            if (UserId.Length == 0) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(SavePath(), data ?? new byte[0]);
        }

        public static void LoadFromCloud(Action<bool, byte[]> callback)
        {
            bool found = UserId.Length > 0 && File.Exists(SavePath());
            callback(found, found ? File.ReadAllBytes(SavePath()) : null);
        }

        public static void ShowLeaderboardUI() { Console.Out.WriteLine("[playgames] leaderboard screen"); }
        public static void ShowAchievementsUI() { Console.Out.WriteLine("[playgames] achievements screen"); }

        private static string SavePath() { return Path.Combine(Application.persistentDataPath, "cloud-" + UserId + ".sav"); }
    }
}
