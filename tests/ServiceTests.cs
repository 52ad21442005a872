using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Ads, share, rate, analytics and Play Games, reached through their stand-ins from the start.
public class ServiceTests
{
    // Plays `rounds` rounds of `points` from the menu, each ended on the unbreakable brick.
    static string[] Rounds(int rounds, int points)
    {
        // The first round starts from the menu. Each later one starts from the game-over panel
        // that the previous loss left showing.
        return Enumerable.Range(0, rounds).Select(i => Play.Lose(points, i == 0 ? "MenuStart" : "GameOverRestart")).ToArray();
    }

    [Fact]
    public void AFinishedVideoGivesAHundredCoinsAndASkippedOneNothing()
    {
        Play.ToMenu();
        // With the video result unset, the video finishes and 500 + 100 = 600 coins are shown.
        string output = Play.Do("click MenuVideo");
        Assert.Contains("[ad] rewarded video Finished", output);
        Assert.Equal("600", Play.Text("CoinText"));
        Assert.True(Play.Shown("CoinRewardPopup"));
        Play.Do("click CoinRewardOK");
        Play.Lose(0);
        // The skipped result is set only after the finished video, so the second video pays
        // nothing.
        Environment.SetEnvironmentVariable("ADS_VIDEO_RESULT", "Skipped");
        Play.Do("click GameOverVideo");
        Assert.Equal("600", Play.Text("CoinText"));
        Assert.False(Play.Shown("CoinRewardPopup"));
        // The relaunch shows that the 600 coins were saved.
        Play.Launch();
        Assert.Equal(600, (int)Play.Data.Coin);
    }

    static string Banner(string output)
    {
        // The last banner line gives the banner's state at the end of the output. Trim removes a
        // trailing carriage return.
        return output.Split('\n').Last(line => line.StartsWith("[ad] banner")).Trim();
    }

    [Fact]
    public void TheBannerHidesDuringPlayShopAndGachaAndEveryFifthRoundShowsAnInterstitial()
    {
        Assert.Equal("[ad] banner shown", Banner(Play.ToMenu()));
        Assert.Equal("[ad] banner hidden", Banner(Play.Do("click MenuShop")));
        Assert.Equal("[ad] banner shown", Banner(Play.Do("click ShopClose")));
        Assert.Equal("[ad] banner hidden", Banner(Play.Do("click MenuGacha")));
        Assert.Equal("[ad] banner shown", Banner(Play.Do("click GachaCancel")));
        string[] rounds = Rounds(5, 0);
        Assert.All(rounds, round => Assert.Contains("[ad] banner hidden", round));
        Assert.All(rounds, round => Assert.Equal("[ad] banner shown", Banner(round)));
        // Only the fifth of five rounds shows an interstitial.
        Assert.Equal(new[] { false, false, false, false, true }, rounds.Select(r => r.Contains("[ad] interstitial shown")));
    }

    static void AssertScreenShotShared(string output)
    {
        // The file must start with the PNG signature. Width and height are read big-endian from
        // the header chunk at bytes 16 and 20, which gives 720 by 1280.
        byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "ScreenShot.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(720, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        Assert.Equal(1280, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
        Assert.Contains("setType(image/png)", output);
        Assert.Contains("createChooser", output);
        Assert.Contains("startActivity", output);
    }

    [Fact]
    public void ShareWritesAScreenShotAndOpensTheShareSheet()
    {
        Play.ToMenu();
        AssertScreenShotShared(Play.Do("click MenuShare"));
        // The file is deleted so the second check proves the game-over share writes it again.
        File.Delete(Path.Combine(Application.persistentDataPath, "ScreenShot.png"));
        Play.Lose(0);
        AssertScreenShotShared(Play.Do("click GameOverShare"));
    }

    [Fact]
    public void TheRatePopupComesOnTheTenthRoundOfFiftyAndNotAgainOnceRated()
    {
        Play.ToMenu();
        // Nine rounds of 50 are not enough for the popup. The tenth brings it.
        Rounds(9, 50);
        Assert.False(Play.Shown("RatePopup"));
        Play.Lose(50, "GameOverRestart");
        Assert.True(Play.Shown("RatePopup"));
        Assert.Contains("[url] https://play.google.com/store/apps/details?id=", Play.Do("click RateYes"));
        Assert.False(Play.Shown("RatePopup"));
        // Because the rating was saved, ten more rounds after a relaunch bring no popup.
        Play.Launch();
        Play.Do("wait 3");
        Rounds(10, 50);
        Assert.False(Play.Shown("RatePopup"));
    }

    [Fact]
    public void EachRoundSendsAnalyticsAndTheFirstBoughtCharacterToo()
    {
        Play.ToMenu();
        string[] rounds = Rounds(6, 1);
        // Every round reports its score. Only the first five also send a numbered first-plays
        // event.
        Assert.All(rounds, round => Assert.Contains("[analytics] GamePlay Score=1 Coin=", round));
        Assert.Contains("[analytics] 1stGamePlay Score=1", rounds[0]);
        Assert.Contains("[analytics] 5stGamePlay Score=1", rounds[4]);
        Assert.DoesNotContain("6stGamePlay", rounds[5]);
        string output = Play.Do("click GameOverShop", "wait 0.2", "click CharacterIcon 2", "click BuyConfirm");
        Assert.Contains("[analytics] FirstBuyCharacter", output);
    }

    [Fact]
    public void PlayGamesGetsScoresAchievementsAndTheCloudSave()
    {
        Play.ToMenu();
        // A tap on the menu already counts toward the jump achievement.
        string output = Play.Do("click TapLeft", "click MenuLeaderboard", "click MenuAchievement");
        Assert.Contains("[playgames] achievement jump_count 1", output);
        Assert.Contains("[playgames] leaderboard screen", output);
        Assert.Contains("[playgames] achievements screen", output);
        output = Play.Lose(3);
        Assert.Contains("[playgames] leaderboard 3", output);
        Assert.Contains("[playgames] achievement best_score 3", output);

        // Clearing local data with the same player id restores a best of 3 from the cloud save
        // after sign-in.
        PlayerPrefs.DeleteAll();                        // a fresh install, the same player
        Play.Launch();
        Play.Do("wait 3");
        Assert.Equal("BEST : 3", Play.Text("MenuBest"));

        // Another player's id starts from zero. Its round of 1 does not overwrite the default
        // player's best of 3.
        Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER_ID", "another-player");
        Play.Launch();
        Play.Do("wait 3");
        Assert.Equal("BEST : 0", Play.Text("MenuBest"));
        Play.Lose(1);
        Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER_ID", null);
        Play.Launch();
        Play.Do("wait 3");
        Assert.Equal("BEST : 3", Play.Text("MenuBest"));
    }

    [Fact]
    public void WithSignInFailingASaveMadeBeforeTheStartPlaysOnAndStaysOnTheDevice()
    {
        // An empty player id makes sign-in fail. The save made before the start is still loaded.
        string output = Play.ToMenu("{\"UserId\":\"local-player\",\"BestScore\":\"7\",\"GainTotalCoin\":\"800\"}", player: "");
        Assert.Equal("BEST : 7", Play.Text("MenuBest"));
        Assert.Equal("800", Play.Text("CoinText"));
        output += Play.Lose(8) + Play.Do("click GameOverLeaderboard");
        Assert.True(Play.Shown("GameOver"));
        // With no sign-in, nothing reaches Play Games and no cloud file is written. The best of 8
        // is read back from the device only.
        Assert.DoesNotContain("[playgames]", output);
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "cloud-*"));
        Play.Launch();
        Assert.Equal(8, (int)Play.Data.BestScore);
    }
}
