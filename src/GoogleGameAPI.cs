/*
 * Wraps PlayGamesService for the game. The first read of Instance creates the object and runs
 * SignIn, which shows the loading overlay and authenticates. On success it stores the user id and
 * loads the cloud save. It hands the bytes to DataManager, or only the user id when there is no
 * data. ReadyToGame turns true on either path and also on failed sign-in. Every reporting and UI
 * method checks IsSignedIn, which depends only on UserId being non-empty.
 */
using System.Collections.Generic;
using GooglePlayGames;

/// <summary>
/// Lazily created singleton for Google Play Games services. The first use shows the loading
/// overlay and signs in; ReadyToGame is set once sign-in and the cloud load are done, or sign-in
/// failed (offline play). Calls made while signed out do nothing.
/// </summary>
public class GoogleGameAPI
{
    public const string ACHIEVEMENT_BEST_SCORE = "best_score";
    public const string ACHIEVEMENT_TOTAL_SCORE = "total_score";
    public const string ACHIEVEMENT_PLAY_COUNT = "play_count";
    public const string ACHIEVEMENT_GACHA_COUNT = "gacha_count";
    public const string ACHIEVEMENT_CHARACTER_COUNT = "character_count";
    public const string ACHIEVEMENT_JUMP_COUNT = "jump_count";

    private static GoogleGameAPI _instance;

    GoogleGameAPI()
    {
        // An empty UserId means signed out; only a successful sign-in sets it.
        UserId = string.Empty;
    }
    public static GoogleGameAPI Instance
    {
        get
        {
            if (_instance == null)
            {
                // Assigned before signing in: the cloud load reaches DataManager, which asks for
                // Instance again.
                _instance = new GoogleGameAPI();
                _instance.SignIn();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Stays false until the Authenticate callback runs, and after a success until the cloud load
    /// reports back.
    /// </summary>
    public bool ReadyToGame { get; private set; }
    public string UserId { get; private set; }

    bool IsSignedIn { get { return string.IsNullOrEmpty(UserId) == false; } }

    void SignIn()
    {
        UILoadingLemon.ShowLoading();

        PlayGamesService.Authenticate(success =>
        {
            if (success)
            {
                // If the service returns an empty id, IsSignedIn still stays false.
                UserId = PlayGamesService.UserId;
                PlayGamesService.LoadFromCloud(OnLoadFromCloud);
            }
            else
            {
                // A failed sign-in skips the cloud load, and UserId stays empty.
                ReadyToGame = true;
            }
        });
    }
    void OnLoadFromCloud(bool success, byte[] data)
    {
        if (success && data != null)
            DataManager.Instance.TryLoadBinaryData(data);
        else
            DataManager.Instance.SetUserId(UserId);

        // Set on both branches, including a failed or empty load.
        ReadyToGame = true;
    }

    public void UpdateLeaderBoard(int score)
    {
        if (IsSignedIn)
            PlayGamesService.ReportScore(score);
    }
    public void UpdateAchievement()
    {
        if (IsSignedIn == false)
            return;

        DataManager dataManager = DataManager.Instance;
        // Five counters are sent, one ReportProgress call each; the jump count is sent only by
        // UpdateJumpAchievement.
        List<AchievementData> achievementList = new List<AchievementData>();
        achievementList.Add(new AchievementData(ACHIEVEMENT_BEST_SCORE, dataManager.BestScore));
        achievementList.Add(new AchievementData(ACHIEVEMENT_TOTAL_SCORE, dataManager.TotalScore));
        achievementList.Add(new AchievementData(ACHIEVEMENT_PLAY_COUNT, dataManager.PlayCount));
        achievementList.Add(new AchievementData(ACHIEVEMENT_GACHA_COUNT, dataManager.GachaCount));
        achievementList.Add(new AchievementData(ACHIEVEMENT_CHARACTER_COUNT, dataManager.CharacterCount));

        foreach (AchievementData achievement in achievementList)
            PlayGamesService.ReportProgress(achievement.Key, achievement.Value);
    }
    public void UpdateJumpAchievement()
    {
        if (IsSignedIn)
            PlayGamesService.ReportProgress(ACHIEVEMENT_JUMP_COUNT, DataManager.Instance.JumpCount);
    }
    public void SaveToCloud()
    {
        if (IsSignedIn)
            PlayGamesService.SaveToCloud(DataManager.Instance.GetBinaryData());
    }
    public void ShowLeaderBoard()
    {
        if (IsSignedIn)
            PlayGamesService.ShowLeaderboardUI();
    }
    public void ShowAchievement()
    {
        if (IsSignedIn)
            PlayGamesService.ShowAchievementsUI();
    }
}
