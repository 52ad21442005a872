using System.Collections;
using UnityEngine;
using TMPro;

public class UIGameOver : MonoBehaviour
{
	public TextMeshProUGUI ScoreText;
	public TextMeshProUGUI CoinText;
	public TextMeshProUGUI BestScoreText;

	private int mScore;
	private bool mNewRecord;

	/// <summary>
	/// Called as the round ends, before the panel shows: records, unlocks and saves the round,
	/// fills the texts and starts the game-over music.
	/// </summary>
	public void UpdateScore(int score, int coin)
	{
		DataManager dataManager = DataManager.Instance;

		mScore = score;
		mNewRecord = dataManager.UpdateScore(score);
		GAHelper.UpdateScore(score, coin);
		dataManager.UpdateUnlockCharacter(score);
		dataManager.SaveGame();

		ScoreText.text = score.ToString();
		CoinText.text = coin.ToString();
		BestScoreText.text = dataManager.BestScore.ToString();

		SoundManager.Instance.PlayBGM(mNewRecord ? SoundKind.BGM_GAMEOVER : SoundKind.BGM_GAMEOVER2);
	}

	void OnEnable()
	{
		StartCoroutine(CR_OpenPopups());
	}

	/// <summary>
	/// Waits one frame: GameSceneManager.OnGameOver counts the round for the rate prompt only after
	/// it has shown this panel.
	/// </summary>
	IEnumerator CR_OpenPopups()
	{
		yield return null;

		GameSceneManager gameSceneManager = GameSceneManager.Instance;
		if (gameSceneManager == null)
			yield break;

		if (mNewRecord)
		{
			mNewRecord = false;
			gameSceneManager.NewRecordPopupObject.SetActive(true);
		}

		// The count stays at 10 after later rounds under 50, so only the round that reached it
		// opens the prompt.
		if (mScore >= 50 && gameSceneManager.IsShowRatePopup() && PlayerPrefs.GetInt("Rate", 0) == 0)
		{
			mScore = 0;
			gameSceneManager.RatePopupObject.SetActive(true);
		}
	}
}
