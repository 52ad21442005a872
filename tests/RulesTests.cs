/*
 * Checks the data tables and DataManager's progress rules by calling the singletons directly after
 * Play.Install has given an empty data folder and a start. Most tests trace coin and score
 * arithmetic step by step from the 500 coins and single character of a new install. Some tests
 * relaunch to check that the saved state, not memory, carries the result, and two of them wait one
 * second so that sign-in has finished before cloud data or user ids are handled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The rules that play rests on: the tables and the progress kept by DataManager.
public class RulesTests
{
    [Fact]
    public void CharacterTableDropsInactiveRowsSortsAndDrawsFromBothPools()
    {
        Play.Install();
        List<CharacterData> list = CharacterTable.Instance.CharacterDataList;
        // Only ids 2 to 7 remain after inactive rows are dropped, in id order, and their Index
        // runs from 1.
        Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, list.Select(c => c.Id));
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, list.Select(c => c.Index));
        // An unknown id throws instead of returning a default.
        Assert.Throws<KeyNotFoundException>(() => CharacterTable.Instance.GetCharacterInfo(8));
        CharacterData grape = CharacterTable.Instance.GetCharacterInfo(4);
        Assert.Equal(PreviewType.BLACK, grape.PreviewType);
        Assert.Equal("grape_small", grape.IconSpriteName);
        Assert.Equal(new[] { 3, 4 }, list.Where(c => c.Gachable).Select(c => c.Id));
        // 200 draws give a very high chance that id 3 appears. All of them must come from the
        // gachable ids 3 and 4.
        var draws = Enumerable.Range(0, 200).Select(i => CharacterTable.Instance.GetRandomCharacterId()).ToList();
        Assert.All(draws, id => Assert.Contains(id, new[] { 3, 4 }));
        Assert.Contains(3, draws);
    }

    [Fact]
    public void TextTableFollowsTheLanguageAndNamesAMissingId()
    {
        Play.Install();
        // This name is read in English before the language is switched.
        Assert.Equal("Orange", CharacterTable.Instance.GetCharacterInfo(3).Name);
        LanguageManager.Instance.ChangeLanguage(Language.DE);
        Assert.Equal("Sprache", TextTable.Instance.GetText(14));
        // A missing id returns a message naming the id instead of throwing.
        Assert.Equal("999 is not exist.", TextTable.Instance.GetText(999));
    }

    [Fact]
    public void SoundTableHasARowForEverySoundKind()
    {
        Play.Install();
        // NONE is skipped because no row exists for it. Every other kind's file name must be its
        // lowercase enum name.
        foreach (SoundKind kind in System.Enum.GetValues(typeof(SoundKind)).Cast<SoundKind>().Where(k => k != SoundKind.NONE))
        {
            SoundData data = SoundTable.Instance.GetSoundData(kind);
            Assert.Equal(kind.ToString().ToLowerInvariant(), data.FileName);
            Assert.InRange(data.Volume, 0.01f, 1f);
            Assert.Equal(1f, data.Pitch);
        }
    }

    [Fact]
    public void AnEmptySaveStartsWith500CoinsAndCharacter2AndCoinsAreGainedMinusUsed()
    {
        Play.Install();
        // A new save holds 500 coins and owns character 2, which is also the last played.
        Assert.Equal(500, (int)Play.Data.Coin);
        Assert.True(Play.Data.HasCharacter(2));
        Assert.Equal(2, (int)Play.Data.LastPlayCharacter);
        // Positive amounts add to the gained total and negative ones add to the used total. The
        // new install's 500 counts as gained, so gained is 500 + 30 = 530, used is 100, and coins
        // are 530 - 100 = 430.
        Play.Data.IncreaseCoin(30);
        Play.Data.IncreaseCoin(-100);
        Assert.Equal(530, (int)Play.Data.GainTotalCoin);
        Assert.Equal(100, (int)Play.Data.UsedTotalCoin);
        Assert.Equal(430, (int)Play.Data.Coin);
    }

    [Fact]
    public void BuyCharacterChecksEachPriceType()
    {
        Play.Install();
        DataManager data = Play.Data;
        // Coin prices are paid from the 500 held: character 3 costs 300, leaving 200. Score-priced
        // characters cost no coins.
        Assert.False(data.BuyCharacter(4));            // 1000 coins, 500 held
        Assert.True(data.BuyCharacter(3));             // 300 coins
        Assert.Equal(200, (int)data.Coin);
        Assert.False(data.BuyCharacter(5));            // best score 30
        Assert.False(data.BuyCharacter(6));            // total score 200
        data.UpdateScore(30);
        Assert.True(data.BuyCharacter(5));
        Assert.False(data.BuyCharacter(6));
        // Six more scores of 30 bring the total to 30 + 180 = 210, which reaches the 200 needed.
        for (int i = 0; i < 6; i++) data.UpdateScore(30);
        Assert.True(data.BuyCharacter(6));
        data.UpdateScore(7);
        Assert.False(data.BuyCharacter(7));            // an exact score is won by playing, not bought
        Assert.Equal(200, (int)data.Coin);
        Assert.True(data.HasCharacter(3) && data.HasCharacter(5) && data.HasCharacter(6));
    }

    [Fact]
    public void GachaCostsFiveHundredAndTellsANewFromAnOwnedDraw()
    {
        Play.Install();
        DataManager data = Play.Data;
        // 499 coins are one short of the 500 price, so the draw fails and nothing is taken.
        data.IncreaseCoin(-1);
        Assert.False(data.TryGacha());
        Assert.Equal(499, (int)data.Coin);
        // 499 + 1001 = 1500 coins. One draw leaves 1000 and a newly owned character from the
        // gachable ids.
        data.IncreaseCoin(1001);
        Assert.True(data.TryGacha());
        Assert.False(data.GachaFailed);
        Assert.True(data.HasCharacter(data.GachaCharacter));
        data.AddCharacter(3);
        data.AddCharacter(4);
        // With ids 3 and 4 both owned, the draw repeats one of them. It still costs 500 (1000 -
        // 500 = 500) and is counted, giving 2 draws.
        Assert.True(data.TryGacha());
        Assert.True(data.GachaFailed);
        Assert.Equal(500, (int)data.Coin);
        Assert.Equal(2, (int)data.GachaCount);
    }

    [Fact]
    public void UnlockingFollowsBestTotalAndExactScore()
    {
        Play.Install();
        DataManager data = Play.Data;
        // A score of 6 with a best and total of 0 meets no condition.
        Assert.Empty(data.UpdateUnlockCharacter(6));
        data.UpdateScore(30);
        // The call returns only characters unlocked by this call, so 5 is not returned again
        // below.
        Assert.Equal(new[] { 5 }, data.UpdateUnlockCharacter(30));
        for (int i = 0; i < 6; i++) data.UpdateScore(30);
        // The total is now 30 + 180 + 7 = 217, which unlocks 6, and the exact score of 7 unlocks
        // 7.
        data.UpdateScore(7);
        Assert.Equal(new[] { 6, 7 }, data.UpdateUnlockCharacter(7));
        Assert.False(data.HasCharacter(3));             // coin prices never unlock
    }

    [Fact]
    public void ASaveIsEncryptedAndReadBack()
    {
        Play.Install();
        // The state becomes: a best of 12, coins 500 + 40 - 300 = 240, and character 3 bought and
        // chosen.
        Play.Data.UpdateScore(12);
        Play.Data.IncreaseCoin(40);
        Play.Data.BuyCharacter(3);
        Play.Data.ChangeCharacter(3);
        Play.Data.SaveGame();
        string saved = PlayerPrefs.GetString(DataManager.SAVE_FILENAME);
        // The stored string holds no plain field name, but its decryption does.
        Assert.DoesNotContain("BestScore", saved);
        Assert.Contains("\"BestScore\"", DataEncryptor.Instance.Decrypt(saved));
        // The relaunch clears memory, so these values come from the saved string.
        Play.Launch();
        Assert.Equal(12, (int)Play.Data.BestScore);
        Assert.Equal(240, (int)Play.Data.Coin);
        Assert.Equal(3, (int)Play.Data.LastPlayCharacter);
        // A string that was not made by Encrypt cannot be decrypted.
        Assert.ThrowsAny<System.Exception>(() => DataEncryptor.Instance.Decrypt("{}"));
    }

    [Fact]
    public void CloudDataReplacesLocalDataOnlyWhenItHasAsMuchOrIsAnotherPlayers()
    {
        Play.Install();
        Play.Do("wait 1");                              // signed in as local-player
        DataManager data = Play.Data;
        // This copy holds 500 coins and one character.
        byte[] small = data.GetBinaryData();            // 500 coins, one character
        data.IncreaseCoin(100);
        data.TryLoadBinaryData(small);
        Assert.Equal(600, (int)data.Coin);              // local data has more: kept
        byte[] big = data.GetBinaryData();
        // Local coins drop to 550, below the 600 in the copied data, so the copy is taken.
        data.IncreaseCoin(-50);
        data.TryLoadBinaryData(big);
        Assert.Equal(600, (int)data.Coin);              // the cloud copy has as much: taken
        data.TryLoadBinaryData(Encoding.UTF8.GetBytes("not a save"));
        Assert.Equal(600, (int)data.Coin);              // an unreadable copy has less: kept
    }

    [Fact]
    public void AnotherPlayersIdResetsProgress()
    {
        Play.Install();
        Play.Do("wait 1");
        Play.Data.UpdateScore(40);
        // The signed-in id keeps the progress. A different id replaces it with a new install's
        // values.
        Play.Data.SetUserId("local-player");
        Assert.Equal(40, (int)Play.Data.BestScore);
        Play.Data.SetUserId("someone-else");
        Assert.Equal(0, (int)Play.Data.BestScore);
        Assert.Equal(500, (int)Play.Data.Coin);
    }
}
