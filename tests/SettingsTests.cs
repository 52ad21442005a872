/*
 * Plays the game through the Play helper, which sets the device culture, clicks, waits, restarts
 * and returns the logged output, then checks text, markers, music and saved data. A restart is
 * always followed by "wait 3" before anything is clicked, so the menu is ready. Sound is checked
 * through "[sound]" lines in the returned output.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Language, sound and progress, kept across restarts.
public class SettingsTests
{
    /// <summary>
    /// Finds the "Lang_" object for a code such as "JP" → "Lang_JP" and reports whether its
    /// selection marker is active; a missing object makes Find return null and the call throw.
    /// </summary>
    static bool Marked(string language)
    {
        return GameObject.Find("Lang_" + language).GetComponent<UILanguage>().SelectObj.activeSelf;
    }

    [Fact]
    public void TheLanguageFollowsTheDeviceThenTheChoiceAndIsKept()
    {
        // A Swedish device gets the "Start" text, while a Korean device gets its own.
        Play.ToMenu(culture: "sv-SE");
        Assert.Equal("Start", Play.Text("MenuStart"));
        Play.ToMenu(culture: "ko-KR");
        Assert.Equal("시작", Play.Text("MenuStart"));
        Play.Do("click MenuLanguage");
        Assert.True(Marked("KR"));
        Assert.False(Marked("JP"));
        // Tapping the language already marked leaves the popup open; only a different choice
        // closes it.
        Play.Do("click Lang_KR");
        Assert.True(Play.Shown("LanguagePopup"));

        Play.Do("click Lang_JP");
        Assert.False(Play.Shown("LanguagePopup"));
        Assert.Equal("スタート", Play.Text("MenuStart"));
        Assert.Equal("ショップ", Play.Text("MenuShop"));
        // Switching language also swaps the text font and the title logo texture.
        Assert.Equal("NotoSans_JP", GameObject.Find("MenuStart").GetComponent<TextMeshProUGUI>().font.name);
        Assert.Equal("logo_title_JP", GameObject.Find("TitleLogo").GetComponent<RawImage>().texture.name);
        // After the restart the Japanese choice wins over the Korean device culture.
        Play.Launch();
        Play.Do("wait 3", "click MenuLanguage");
        Assert.Equal("スタート", Play.Text("MenuStart"));
        Assert.True(Marked("JP"));
        Assert.False(Marked("KR"));
    }

    // Whether a source of the sound pool still holds the clip.
    static bool Held(string clip)
    {
        return SoundManager.Instance.gameObject.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void TheSoundToggleSilencesEverythingIsKeptAndEachStatePlaysItsMusic()
    {
        // Concatenates the menu and one lost round, so the music lines read in order of play.
        string output = Play.ToMenu() + Play.Lose(1);
        Assert.Equal(new[] { "bgm_mainmenu", "bgm_gameplay", "bgm_gameover" },
            output.Split('\n').Where(l => l.StartsWith("[sound] bgm_")).Select(l => l.Substring(8).Trim()));
        // Turns sound off from the menu; a round with sound off, a restart and two more rounds
        // then log no sound at all.
        Play.Do("click GameOverHome", "wait 0.1", "click MenuSound");
        output = Play.Lose(1);
        Play.Launch();
        output += Play.Do("wait 3") + Play.Lose(2);
        Assert.DoesNotContain("[sound]", output);
        // Turning sound back on starts the menu music right away.
        Assert.Contains("[sound] bgm_mainmenu", Play.Do("click GameOverHome", "wait 0.1", "click MenuSound"));

        // A table pitch of 0.5 plays the 0.1 s clip for 0.2 s: its source is held that long.
        SoundTable.Instance.GetSoundData(SoundKind.CHARACTER_JUMP).Pitch = 0.5f;
        // 0.15 s falls inside the 0.2 s play time, and the further 0.1 s (0.25 s in all) falls
        // after it.
        Play.Do("click TapLeft", "wait 0.15");
        Assert.True(Held("character_jump"));
        Play.Do("wait 0.1");
        Assert.False(Held("character_jump"));
    }

    [Fact]
    public void ProgressIsThereAgainAfterARestart()
    {
        Play.ToMenu();
        Play.Lose(7);
        // Buys a character, then selects it, so the restart has a new owned character and a new
        // choice to restore.
        Play.Do("click GameOverShop", "wait 0.2", "click CharacterIcon 2", "click BuyConfirm", "click BuyOK", "click CharacterIcon 2");
        int coins = Play.Data.Coin;
        // The best score is not stored under that name in the save string, yet it still comes back
        // after the restart.
        Assert.DoesNotContain("BestScore", PlayerPrefs.GetString(DataManager.SAVE_FILENAME));
        Play.Launch();
        Play.Do("wait 3");
        Assert.Equal("BEST : 7", Play.Text("MenuBest"));
        Assert.Equal(coins.ToString(), Play.Text("CoinText"));
        Assert.Equal(7, (int)Play.Data.TotalScore);
        Assert.True(Play.Data.HasCharacter(3) && Play.Data.HasCharacter(7));
        // The selected character is still in play after the restart.
        Assert.Equal("Orange_L(Clone)", Play.Game.LeftPlayer.name);
    }
}
