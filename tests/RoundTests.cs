/*
 * Drives a new install through Play to the main menu and into rounds, then checks the scene by
 * object name, the tagged lines the program printed and a few game fields. Each test begins with
 * Play.ToMenu, which clears static state and points the game at a fresh data folder, so tests do
 * not share progress. Rounds are played by clicking the tap area that Play.Side derives from the
 * bottom brick row, so a click always hits the intended brick whatever the random layout. Brick
 * counts, character pose sprites, timer values and popups are the checked results.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start and a round, played from the start as a new player would.
public class RoundTests
{
    /// <summary>
    /// Counts the Brick components under BrickRoot. Each row holds two bricks, so seven rows give
    /// the 14 expected at the start of a round.
    /// </summary>
    static int ActiveBricks()
    {
        return GameObject.Find("BrickRoot").GetComponentsInChildren<Brick>().Length;
    }

    /// <summary>
    /// Tests compare only the sprite name's suffix ("_standing" or "_gameover"), so the assertions
    /// hold for any character.
    /// </summary>
    static string Pose(Player player)
    {
        return player.CharacterImage.sprite.name;
    }

    [Fact]
    public void TheLogoSceneSignsInAndTheMenuShowsTheSavedBestAndCoins()
    {
        // The save stores numbers as strings. The coins shown are gained minus used: 900 - 100 =
        // 800. ToMenu encrypts this into PlayerPrefs and relaunches before the three-second wait.
        string output = Play.ToMenu("{\"BestScore\":\"42\",\"GainTotalCoin\":\"900\",\"UsedTotalCoin\":\"100\"}");
        Assert.True(GoogleGameAPI.Instance.ReadyToGame);
        Assert.Contains("[sound] logo_sound", output);
        Assert.Contains("[sound] bgm_mainmenu", output);
        Assert.Equal("BEST : 42", Play.Text("MenuBest"));
        Assert.Equal("800", Play.Text("CoinText"));
    }

    [Fact]
    public void ARoundStartsWithSevenRowsScoreZeroHalfATimerTheHintAndTheBestScoreMarker()
    {
        // Round(0) only starts the round and waits 1.5 seconds, with no tap. This leaves the
        // opening layout to be checked.
        Play.ToMenu("{\"BestScore\":\"7\"}");
        Play.Round(0);
        Assert.Equal(14, ActiveBricks());
        Assert.Equal("0", Play.Text("Score"));
        // The timer starts half full.
        Assert.Equal(0.5f, Play.Game.TimerSlider.value);
        // Exactly one hint shows, over the side whose bottom brick is breakable.
        Assert.Equal(Play.Side() == "TapLeft", Play.Shown("LeftHint"));
        Assert.Equal(Play.Side() == "TapRight", Play.Shown("RightHint"));
        Assert.True(Play.Shown("BestScoreMarker"));
        Play.Do("wait 3");                              // the rows come down to the characters
        // The lowest brick's local y is compared exactly, so the wait has to be long enough for
        // the rows to settle.
        Assert.Equal(-113f, GameObject.Find("BrickRoot").GetComponentsInChildren<Brick>().Min(b => b.transform.localPosition.y));
    }

    [Fact]
    public void TappingTheBreakableSideScoresRefillsTheTimerAndPaysCoins()
    {
        Play.ToMenu();
        // A coin-brick chance of 100 makes every brick pay a coin. It is set before the round
        // starts, so the first rows are affected: the first point gives 500 + 1 = 501.
        Play.Game.GetComponent<GameParams>().CoinBrickProb = 100;
        string output = Play.Round(1);
        Assert.Equal("1", Play.Text("Score"));
        // One point raises the timer from 0.5 to about 0.69. The range allows for time passing
        // during the click.
        Assert.InRange(Play.Game.TimerSlider.value, 0.68f, 0.7f);
        Assert.Contains("[sound] break_brick_coin", output);
        Assert.Equal("501", Play.Text("CoinText"));
        Assert.True(GameObject.Find("CoinText").transform.localScale.x > 1f);
        Assert.Equal(15, ActiveBricks());              // the new row, and the other brick flying off
        // After 0.3 seconds the flying brick is gone and the coin text is back to its normal
        // scale.
        Play.Do("wait 0.3");
        Assert.Equal(14, ActiveBricks());
        Assert.Equal(1f, GameObject.Find("CoinText").transform.localScale.x);

        // Graphic.material caches its material, so this reference is the same object read after
        // the next 19 points.
        Material background = GameObject.Find("Background").GetComponent<RawImage>().material;
        // Side is read again before every click because each break brings a new bottom row.
        for (int i = 1; i < 20; i++) output += Play.Do("click " + Play.Side());
        Assert.Contains("[sound] ingame_ufo_coin", output);
        Assert.Equal("521", Play.Text("CoinText"));   // 20 gold bricks and the bonus of the 20th point
        Assert.NotEqual(Color.white * 0.5f, background.color);
    }

    [Fact]
    public void TheUnbreakableBrickOrTheTimerEndsTheRound()
    {
        Play.ToMenu();
        Play.Round(1);
        // The unbreakable side is chosen after one point, so the round ends on the tapped brick
        // and not on the timer.
        string wrong = Play.Side(false);
        string output = Play.Do("click " + wrong);
        Assert.Contains("[sound] break_brick_iron", output);
        Player tapped = wrong == "TapLeft" ? Play.Game.LeftPlayer : Play.Game.RightPlayer;
        Player other = wrong == "TapLeft" ? Play.Game.RightPlayer : Play.Game.LeftPlayer;
        Assert.EndsWith("_gameover", Pose(tapped));
        Assert.EndsWith("_standing", Pose(other));
        Assert.True(Play.Shown(wrong == "TapLeft" ? "LeftCaution" : "RightCaution"));
        // After two seconds the caution marks are gone and the game-over panel shows.
        Play.Do("wait 2");
        Assert.False(Play.Shown("LeftCaution") || Play.Shown("RightCaution"));
        Assert.True(Play.Shown("GameOver"));

        Play.Do("click GameOverRestart", "wait 1.5");
        // One point, then 0.5 + 2 seconds with no tap, lets the timer run out. This round ends
        // with both characters standing and a score of 1.
        Play.Do("click " + Play.Side(), "wait 0.5");
        Assert.False(Play.Shown("GameOver"));
        Play.Do("wait 2");
        Assert.EndsWith("_standing", Pose(Play.Game.LeftPlayer));
        Assert.EndsWith("_standing", Pose(Play.Game.RightPlayer));
        Assert.True(Play.Shown("GameOver"));
        Assert.Equal("1", Play.Text("GameOverScore"));
    }

    [Fact]
    public void TheGameOverPanelCountsSavesAndUnlocksTheRound()
    {
        Play.ToMenu();
        // GameOverCoin is the coins earned this round, which is the current coins minus the 500 a
        // new install starts with.
        string output = Play.Lose(7);
        Assert.Equal("7", Play.Text("GameOverScore"));
        Assert.Equal(((int)Play.Data.Coin - 500).ToString(), Play.Text("GameOverCoin"));
        Assert.Equal("7", Play.Text("GameOverBest"));
        Assert.True(Play.Shown("NewRecordPopup"));
        // Carriage returns are removed so the trailing newline matches on any platform. The
        // newline also keeps this from matching bgm_gameover2.
        Assert.Contains("[sound] bgm_gameover\n", output.Replace("\r", ""));
        Assert.True(Play.Data.HasCharacter(7));         // Cherry's exact score
        Play.Do("click NewRecordOK");

        // A round of 2 against a best of 7 sets no record and plays the other game-over track.
        output = Play.Lose(2, "GameOverRestart");
        Assert.False(Play.Shown("NewRecordPopup"));
        Assert.Contains("[sound] bgm_gameover2", output);
        // The relaunch reads only the save: a best of 7, a total of 7 + 2 = 9, and 2 rounds
        // played.
        Play.Launch();
        Assert.Equal(7, (int)Play.Data.BestScore);
        Assert.Equal(9, (int)Play.Data.TotalScore);
        Assert.Equal(2, (int)Play.Data.PlayCount);
        Assert.True(Play.Data.HasCharacter(7));
    }

    [Fact]
    public void RestartAndHomeLeaveTheGameOverPanelAndEachRoundGetsANewBackground()
    {
        Play.ToMenu();
        Play.Lose(1);
        // The index is captured so the restarted round can be shown to use a different background.
        int background = BackgroundManager.BackgroundIndex;
        Play.Do("click GameOverRestart", "wait 1.5");
        Assert.False(Play.Shown("GameOver"));
        Assert.True(Play.Shown("HUD"));
        Assert.Equal("0", Play.Text("Score"));
        Assert.Equal(14, ActiveBricks());
        Assert.NotEqual(background, BackgroundManager.BackgroundIndex);
        Play.Do("click " + Play.Side(false), "wait 2", "click GameOverHome", "wait 0.1");
        Assert.True(Play.Shown("MainMenu"));
        Assert.False(Play.Shown("GameOver") || Play.Shown("HUD"));
    }

    [Fact]
    public void TheBackKeyPausesClosesPopupsGoesHomeAndAsksToQuit()
    {
        Play.ToMenu();
        Play.Round(1);
        Play.Do("key Escape");
        Assert.True(Play.Shown("PausePopup"));
        // Pausing sets the time scale to zero, so the timer does not move during the one-second
        // wait.
        Assert.Equal(0f, Time.timeScale);
        float timer = Play.Game.TimerSlider.value;
        Play.Do("wait 1");
        Assert.Equal(timer, Play.Game.TimerSlider.value);
        Play.Do("key Escape");
        Assert.False(Play.Shown("PausePopup"));
        Assert.Equal(1f, Time.timeScale);
        // Losing focus pauses like the back key does.
        Play.Do("focus off");
        Assert.True(Play.Shown("PausePopup"));
        Play.Do("focus on", "key Escape", "click " + Play.Side(false), "wait 2");

        // With a best of 0, the one-point round is a new record. The back key first closes that
        // popup, then leaves the panel, then asks to quit.
        Assert.True(Play.Shown("NewRecordPopup"));
        Play.Do("key Escape");
        Assert.False(Play.Shown("NewRecordPopup"));
        Assert.True(Play.Shown("GameOver"));
        Play.Do("key Escape", "wait 0.1");
        Assert.True(Play.Shown("MainMenu"));
        Play.Do("key Escape");
        Assert.True(Play.Shown("QuitPopup"));
        // Do with commands asserts that each command returns true, so the lambda form is used to
        // expect false here. Ending the program this way still must not print to standard error.
        Play.Do(() => Assert.False(Host.Execute("click QuitYes", System.Console.Out)));
    }
}
