/*
 * Sends Unity Analytics custom events for finished rounds and for gained characters, reading its
 * counters from DataManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class GAHelper
{
    public static void UpdateScore(int score, int coin)
    {
        DataManager dataManager = DataManager.Instance;

        string eventName = "GamePlay";
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("Score", score);
        param.Add("Coin", coin);
        Analytics.CustomEvent(eventName, param);

        // Only the first five rounds also get a numbered event; for example, PlayCount 3 gives
        // "3stGamePlay". The counter is read as stored, so whether it includes this round depends
        // on DataManager.UpdateScore running first.
        if (dataManager.PlayCount <= 5)
        {
            eventName = dataManager.PlayCount + "stGamePlay";
            param = new Dictionary<string, object>();
            param.Add("Score", score);
            param.Add("Coin", coin);
            Analytics.CustomEvent(eventName, param);
        }
    }
    public static void AddCharacter(int id, HashSet<int> characterList)
    {
        DataManager dataManager = DataManager.Instance;

        // Counts the owned characters priced in GOLD, including the one just added, because
        // DataManager adds before calling. The event fires whenever that count is exactly two.
        int normalCharacterCount = 0;
        foreach (int n in characterList)
        {
            CharacterData characterData = CharacterTable.Instance.GetCharacterInfo(n);
            if (characterData.PriceType == PriceType.GOLD)
                normalCharacterCount++;
        }
        if (normalCharacterCount == 2)
        {
            string eventName = "FirstBuyCharacter";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("TotalScore", dataManager.TotalScore);
            param.Add("BestScore", dataManager.BestScore);
            param.Add("TotalCoin", dataManager.GainTotalCoin);
            param.Add("Coin", dataManager.Coin);
            param.Add("PlayCount", dataManager.PlayCount);
            Analytics.CustomEvent(eventName, param);
        }
    }
}
