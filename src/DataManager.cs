/*
 * Holds player progress (scores, counters, coin totals and owned character ids) and turns it into
 * an encrypted JSON string that is kept in PlayerPrefs and sent as bytes to the cloud. Coins are
 * stored as two running totals, gained and spent, and the balance is their difference.
 * AddCharacter, TryGacha and the unlock pass save at once, while UpdateScore, IncreaseCoin and
 * IncreaseJumpCount change only memory until the next SaveGame. LoadStringData is the only path
 * that applies a save; it clamps coins and makes sure character 2 is owned.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Lazily created singleton holding progress; the constructor loads it from PlayerPrefs, so
/// touching Instance reads the save.
/// </summary>
public class DataManager
{
    public const string SAVE_FILENAME = "LPIS";

    private static DataManager _instance;

    private string mUserId = string.Empty;
    private HashSet<int> mCharacterList = new HashSet<int>();

    /// <summary>
    /// Invoked with the new balance after every IncreaseCoin and every load; while it is null, no
    /// one is told.
    /// </summary>
    public Action<int> OnChangeCoinValue;

    DataManager()
    {
        BestScore = 0;
        TotalScore = 0;
        PlayCount = 0;
        JumpCount = 0;
        GachaCount = 0;
        GainTotalCoin = 0;
        UsedTotalCoin = 0;

        // Assigned before loading: LoadStringData reaches GameSceneManager.ChangePlayer, which asks
        // for Instance again.
        _instance = this;
        LoadStringData(PlayerPrefs.GetString(SAVE_FILENAME, string.Empty));
    }
    public static DataManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new DataManager();

            return _instance;
        }
    }

    public SecureInt BestScore { get; private set; }   // 최고 점수
    public SecureInt TotalScore { get; private set; }  // 누적 점수
    public SecureInt GainTotalCoin { get; private set; }    // 획득한 누적 코인
    public SecureInt UsedTotalCoin { get; private set; }    // 사용한 누적 코인
    /// <summary>
    /// Derived, never stored: for example, 1200 gained and 700 spent gives 500.
    /// </summary>
    public SecureInt Coin { get { return GainTotalCoin - UsedTotalCoin; } }
    public SecureInt LastPlayCharacter { get; private set; }    // 마지막으로 사용한 캐릭터

    public SecureInt PlayCount { get; private set; }    // 플레이 횟수
    public SecureInt JumpCount { get; private set; }    // 총 점프 횟수
    public SecureInt GachaCount { get; private set; }   // 총 뽑기 횟수
    public SecureInt GachaCharacter { get; private set; }   // 마지막으로 뽑기한 캐릭터
    public bool GachaFailed { get; private set; }   // 마지막으로 뽑기에서 실패했는지 성공했는지

    public int CharacterCount { get { return mCharacterList.Count; } }

    public bool UpdateScore(int score)
    {
        bool newRecord = false;

        // The leaderboard receives every score, not only records, and nothing here is saved.
        GoogleGameAPI.Instance.UpdateLeaderBoard(score);

        if (BestScore < score)
        {
            BestScore = score;
            newRecord = true;
        }
        TotalScore = TotalScore + score;
        PlayCount = PlayCount + 1;

        return newRecord;
    }
    public void IncreaseJumpCount()
    {
        JumpCount = JumpCount + 1;
    }
    public void IncreaseCoin(int increaseValue)
    {
        // A negative value is spending: -500 raises UsedTotalCoin by 500, so Coin drops by 500.
        // Zero also takes this branch, changes nothing and still notifies.
        if (increaseValue > 0)
            GainTotalCoin = GainTotalCoin + increaseValue;
        else
            UsedTotalCoin = UsedTotalCoin - increaseValue;

        if (OnChangeCoinValue != null)
            OnChangeCoinValue(Coin);
    }

    public bool HasCharacter(int id)
    {
        return mCharacterList.Contains(id);
    }
    public bool TryGacha()
    {
        // A draw costs 500 coins; with 499, nothing changes and false is returned. True means the
        // coins were spent, whether or not the character was new.
        if (Coin >= 500)
        {
            IncreaseCoin(-500);

            GachaCount = GachaCount + 1;
            GachaCharacter = CharacterTable.Instance.GetRandomCharacterId();
            // Drawing an id that is already owned counts as failed. The save here keeps the spent
            // coins, because the success branch saves inside AddCharacter.
            GachaFailed = HasCharacter(GachaCharacter);
            if (GachaFailed)
                SaveGame();
            else
                AddCharacter(GachaCharacter);

            return true;
        }
        return false;
    }
    public void AddCharacter(int id)
    {
        mCharacterList.Add(id);
        SaveGame();

        GAHelper.AddCharacter(id, mCharacterList);
    }
    public bool ChangeCharacter(int id)
    {
        if (HasCharacter(id) == false)
            return false;

        LastPlayCharacter = id;

        return true;
    }

    public void SaveGame(bool withOnline = true)
    {
        PlayerPrefs.SetString(SAVE_FILENAME, GetStringData());
        PlayerPrefs.Save();

        if (withOnline)
            GoogleGameAPI.Instance.SaveToCloud();

        GoogleGameAPI.Instance.UpdateAchievement();
    }
    public bool CanBuyCharacter(int id)
    {
        CharacterData characterData = CharacterTable.Instance.GetCharacterInfo(id);
        // Mirrors the checks in BuyCharacter without spending anything; any other price type
        // cannot be bought.
        if (characterData.PriceType == PriceType.GOLD)
            return Coin >= characterData.PriceCount;
        else if (characterData.PriceType == PriceType.BEST_SCORE)
            return BestScore >= characterData.PriceCount;
        else if (characterData.PriceType == PriceType.TOTAL_SCORE)
            return TotalScore >= characterData.PriceCount;

        return false;
    }
    public bool BuyCharacter(int id)
    {
        CharacterData characterData = CharacterTable.Instance.GetCharacterInfo(id);
        // Only GOLD prices deduct coins; score prices are thresholds that stay intact after the
        // purchase.
        if (characterData.PriceType == PriceType.GOLD)
        {
            if (Coin < characterData.PriceCount)
                return false;
            else
                IncreaseCoin(-characterData.PriceCount);
        }
        else if (characterData.PriceType == PriceType.BEST_SCORE)
        {
            if (BestScore < characterData.PriceCount)
                return false;
        }
        else if (characterData.PriceType == PriceType.TOTAL_SCORE)
        {
            if (TotalScore < characterData.PriceCount)
                return false;
        }
        else
            return false;

        AddCharacter(id);
        return true;
    }
    

    public byte[] GetBinaryData()
    {
        return Encoding.UTF8.GetBytes(GetStringData());
    }
    /// <summary>
    /// Every number is written as a string and read back with AsInt. The result is encrypted, so
    /// the PlayerPrefs value and the cloud bytes are never plain JSON.
    /// </summary>
    string GetStringData()
    {
        JSONClass node = new JSONClass();
        node["UserId"] = mUserId;
        node["BestScore"] = BestScore.ToString();
        node["TotalScore"] = TotalScore.ToString();
        node["PlayCount"] = PlayCount.ToString();
        node["JumpCount"] = JumpCount.ToString();
        node["GachaCount"] = GachaCount.ToString();
        node["GainTotalCoin"] = GainTotalCoin.ToString();
        node["UsedTotalCoin"] = UsedTotalCoin.ToString();
        node["LastPlayCharacter"] = LastPlayCharacter.ToString();
        node["CharacterList"] = new JSONArray();
        foreach (int id in mCharacterList)
            node["CharacterList"].Add(id.ToString());

        return DataEncryptor.Instance.Encrypt(node.ToString());
    }
    public void SetUserId(string userId)
    {
        // The first id is adopted as is. A different account resets progress to the defaults that
        // LoadStringData gives an empty save, then adopts the new id; the same id again changes
        // nothing.
        if (string.IsNullOrEmpty(mUserId))
        {
            mUserId = userId;
        }
        else if (userId != mUserId)
        {
            LoadStringData(string.Empty);
            mUserId = userId;
        }
    }
    public void TryLoadBinaryData(byte[] data)
    {
        // A failed decryption or empty bytes leave an empty object, so every field reads as
        // missing in the comparison below.
        string loadString = Encoding.UTF8.GetString(data);

        string dataString = null;
        try
        {
            dataString = DataEncryptor.Instance.Decrypt(loadString);
        }
        catch { }
        if (string.IsNullOrEmpty(dataString))
            dataString = "{}";

        JSONNode nodeOnline = JSON.Parse(dataString);
        if (nodeOnline == null)
            nodeOnline = new JSONClass();

        // && binds tighter than ||, so the cloud copy is taken when a different account is signed
        // in than the one the local data belongs to, or when it has at least as many gained coins
        // and owned characters as the local data. For example, local 800 coins and 3 characters
        // against cloud 900 and 3 loads the cloud copy.
        if ((string.IsNullOrEmpty(mUserId) == false && GoogleGameAPI.Instance.UserId != mUserId) || 
            nodeOnline["GainTotalCoin"].AsInt >= GainTotalCoin && nodeOnline["CharacterList"].AsArray.Count >= CharacterCount)
        {
            LoadStringData(loadString);
            // Saved only locally (false), so the copy just downloaded is not sent back to the
            // cloud.
            SaveGame(false);
        }
        mUserId = GoogleGameAPI.Instance.UserId;
    }
    void LoadStringData(string data)
    {
        // A save that fails to decrypt, is empty or fails to parse becomes an empty object, so
        // every field takes its default, as on first launch.
        string dataString = null;
        try
        {
            dataString = DataEncryptor.Instance.Decrypt(data);
        }
        catch { }
        if (string.IsNullOrEmpty(dataString))
            dataString = "{}";

        JSONNode node = JSON.Parse(dataString);
        if (node == null)
            node = new JSONClass();

        mUserId = node["UserId"].Value;
        BestScore = node["BestScore"].AsInt;
        TotalScore = node["TotalScore"].AsInt;
        PlayCount = node["PlayCount"].AsInt;
        JumpCount = node["JumpCount"].AsInt;
        GachaCount = node["GachaCount"].AsInt;
        // Gained coins are never below 500 and spent coins never exceed gained, so a fresh or
        // damaged save starts with exactly 500 coins, enough for one draw, and Coin is never
        // negative after a load.
        GainTotalCoin = Mathf.Max(node["GainTotalCoin"].AsInt, 500);
        UsedTotalCoin = Mathf.Min(node["UsedTotalCoin"].AsInt, GainTotalCoin);
        LastPlayCharacter = node["LastPlayCharacter"].AsInt;

        mCharacterList.Clear();
        foreach (JSONNode subNode in node["CharacterList"].AsArray)
        {
            mCharacterList.Add(subNode.AsInt);
        }
        // Character 2 is always owned and is the fallback when the saved last character is not, so
        // ChangePlayer below always receives an owned id.
        if (mCharacterList.Contains(2) == false)
            mCharacterList.Add(2);
        if (mCharacterList.Contains(LastPlayCharacter) == false)
            LastPlayCharacter = 2;

        if (OnChangeCoinValue != null)
            OnChangeCoinValue(Coin);

        // Runs only when a game scene exists; it re-enters Instance, which the constructor has
        // already set.
        if (GameSceneManager.Instance != null)
        {
            GameSceneManager.Instance.ChangePlayer(LastPlayCharacter);
        }
    }

    public List<int> UpdateUnlockCharacter(int score)
    {
        // Checks each unowned character against the stored best and total, so UpdateScore must run
        // first for this round to count. JUST_SCORE needs the round score to equal the price
        // exactly, and each unlock saves through AddCharacter.
        List<int> unlockList = new List<int>();

        List<CharacterData> characterDataList = CharacterTable.Instance.CharacterDataList;
        for (int index = 0; index < characterDataList.Count; index++)
        {
            int id = characterDataList[index].Id;
            if (HasCharacter(id))
                continue;

            PriceType priceType = characterDataList[index].PriceType;
            int price = characterDataList[index].PriceCount;
            if (priceType == PriceType.BEST_SCORE)
            {
                if (BestScore >= price)
                {
                    AddCharacter(id);
                    unlockList.Add(id);
                }
            }
            else if (priceType == PriceType.TOTAL_SCORE)
            {
                if (TotalScore >= price)
                {
                    AddCharacter(id);
                    unlockList.Add(id);
                }
            }
            else if (priceType == PriceType.JUST_SCORE)
            {
                if (score == price)
                {
                    AddCharacter(id);
                    unlockList.Add(id);
                }
            }
        }

        return unlockList;
    }
}
