/*
 * Plays the shop, buying and gacha flows from the menu or the game-over screen and checks which
 * panels show, the coin text, icon markers and the previewed character. Saves can be seeded with
 * JSON passed to ToMenu, such as a coin total or an owned character list. Coin changes give the
 * prices: 800 coins become 500 after buying icon 2, so it costs 300, and a draw takes 1000 down to
 * 500.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The shop, buying and the gacha, played from the start.
public class ShopTests
{
    /// <summary>
    /// The four price rows of the buy popup; for a locked icon exactly one of them shows.
    /// </summary>
    static readonly string[] PriceRows = { "CoinPrice", "BestScorePrice", "TotalScorePrice", "JustScorePrice" };

    /// <summary>
    /// Returns the icons in child order under ShopIcons.
    /// </summary>
    static UICharacterIcon[] Icons()
    {
        return GameObject.Find("ShopIcons").GetComponentsInChildren<UICharacterIcon>();
    }

    [Fact]
    public void TheShopListsEveryCharacterLocksUnownedOnesAndMarksAnUnseenOwnedOne()
    {
        Play.ToMenu();
        Play.Do("click MenuShop", "wait 0.1");
        Assert.True(Play.Shown("Shop"));
        Assert.False(Play.Shown("MainMenu"));
        UICharacterIcon[] icons = Icons();
        // Six icons with ids 2 to 7; only the first is unlocked in a fresh save.
        Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, icons.Select(i => i.Id));
        Assert.Equal(new[] { false, true, true, true, true, true }, icons.Select(i => i.LockObj.activeSelf));
        Assert.True(icons[0].NewObj.activeSelf);
        // Tapping the first icon clears its New marker.
        Play.Do("click CharacterIcon 1");
        Assert.False(icons[0].NewObj.activeSelf);
        Play.Do("click ShopClose", "wait 0.1");
        Assert.True(Play.Shown("MainMenu"));
        Assert.False(Play.Shown("Shop"));

        // Losing a round scoring 0 reaches the game-over screen, whose shop button also opens the
        // shop.
        Play.Lose(0);
        Play.Do("click GameOverShop", "wait 0.2");
        Assert.True(Play.Shown("Shop"));
        Assert.False(Play.Shown("GameOver"));
    }

    [Fact]
    public void TappingACharacterShowsItThenSelectsItOrOffersItAtItsPrice()
    {
        // Seeds a save that owns only character 3.
        Play.ToMenu("{\"CharacterList\":[\"3\"]}");
        Play.Do("click MenuShop", "wait 0.1", "click CharacterIcon 3");
        Assert.Equal("Grape_L(Clone)", Play.Game.LeftPlayer.name);
        // An unowned character is previewed in black while its buy popup opens.
        Assert.Equal(Color.black, Play.Game.LeftPlayer.CharacterImage.color);
        Assert.True(Play.Shown("BuyConfirm"));
        // Each locked icon shows only its own price row, e.g. icon 5 shows TotalScorePrice with
        // "200"; the cancel closes the previous popup first.
        foreach (var (icon, row, price) in new[] { (3, "CoinPrice", "1000"), (4, "BestScorePrice", "30"), (5, "TotalScorePrice", "200"), (6, "JustScorePrice", "7") })
        {
            Play.Do("click BuyCancel", "click CharacterIcon " + icon);
            Assert.Equal(new[] { row }, PriceRows.Where(Play.Shown));
            Assert.Equal(price, Play.Text(row + "Text"));
        }
        Assert.Equal(Color.white, Play.Game.LeftPlayer.CharacterImage.color);

        // Tapping an owned icon selects it with no popup, and the choice survives a restart.
        Play.Do("click BuyCancel", "click CharacterIcon 2");
        Assert.False(Play.Shown("BuyPopup"));
        Assert.Equal("Orange_L(Clone)", Play.Game.LeftPlayer.name);
        Play.Launch();
        Play.Do("wait 3");
        Assert.Equal("Orange_L(Clone)", Play.Game.LeftPlayer.name);
    }

    [Fact]
    public void BuyingTakesThePriceUnlocksTheIconAndPlaysWithTheCharacter()
    {
        Play.ToMenu("{\"GainTotalCoin\":\"800\"}");
        // With 800 coins the 1000-coin character cannot be bought: the confirm popup stays and the
        // coins stay at 800.
        Play.Do("click MenuShop", "wait 0.1", "click CharacterIcon 3", "click BuyConfirm");
        Assert.True(Play.Shown("BuyConfirm"));
        Assert.Equal("800", Play.Text("CoinText"));
        Play.Do("click BuyCancel", "click ShopClose", "wait 0.1");
        // Closing the shop without buying leaves the starting character in play.
        Assert.Equal("Lemon_L(Clone)", Play.Game.LeftPlayer.name);

        string output = Play.Do("click MenuShop", "wait 0.1", "click CharacterIcon 2", "click BuyConfirm");
        Assert.Contains("[sound] buy_character_complete", output);
        Assert.Equal("500", Play.Text("CoinText"));
        // A successful purchase shows the result panel with its OK, play and share buttons and
        // unlocks the icon.
        Assert.True(new[] { "BuyOK", "BuyPlay", "BuyShare", "Ribbon", "Result" }.All(Play.Shown));
        Assert.False(Play.Shown("BuyConfirm"));
        Assert.False(Icons()[1].LockObj.activeSelf);
        Play.Do("click BuyPlay", "wait 1.5");
        Assert.True(Play.Shown("HUD"));
        Assert.Equal("Orange_L(Clone)", Play.Game.LeftPlayer.name);
        // Playing straight from the purchase records character 3 as the last played.
        Assert.Equal(3, (int)Play.Data.LastPlayCharacter);
    }

    [Fact]
    public void AGachaDrawCostsFiveHundredAndEndsInANewOrAnOwnedCharacter()
    {
        Play.ToMenu("{\"GainTotalCoin\":\"1000\"}");
        Play.Do("click MenuGacha");
        Assert.True(Play.Shown("GachaConfirm") && Play.Shown("GachaCancel"));
        Assert.False(Play.Shown("GachaClose"));
        // Escape is sent right after confirming, while the draw is still running.
        string output = Play.Do("click GachaConfirm", "key Escape");
        Assert.Contains("[sound] gacha_play", output);
        Assert.Equal("500", Play.Text("CoinText"));
        Assert.True(Play.Shown("GachaPopup"));          // the back key waits for the draw
        output = Play.Do("wait 2");
        Assert.Contains("[sound] gacha_success", output);
        Assert.False(Play.Shown("GachaPopup"));
        Assert.True(Play.Shown("BuyOK") && Play.Shown("Result"));
        // A successful draw leaves the drawn character owned.
        Assert.True(Play.Data.HasCharacter(Play.Data.GachaCharacter));

        // Adds characters 3 and 4 by hand; the next draw is then checked to end in gacha_fail with
        // no result panel.
        Play.Data.AddCharacter(3);
        Play.Data.AddCharacter(4);
        Play.Do("click BuyOK");
        Play.Lose(0);
        output = Play.Do("click GameOverGacha", "click GachaConfirm", "wait 2");
        Assert.Contains("[sound] gacha_fail", output);
        Assert.True(Play.Shown("BuyOK"));
        Assert.False(Play.Shown("Result"));
        // After two draws have spent the 1000 starting coins, the gacha popup shows its close
        // button instead of the confirm button.
        Play.Do("click BuyOK", "click GameOverGacha");
        Assert.True(Play.Shown("GachaClose"));
        Assert.False(Play.Shown("GachaConfirm"));
    }
}
