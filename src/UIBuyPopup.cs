/*
 * Shows one character's name, idle sprites and price in a popup with two modes: given a completion
 * callback it asks the player to confirm a purchase, and given none it shows the result screen
 * after a purchase or a gacha draw. OnBuyCharacter links the two by reopening the popup in result
 * mode once DataManager accepts the buy. OnClickPlayButton switches to the selected character,
 * then either ends the game from the game-over screen or starts a game.
 */
using UnityEngine;
using TMPro;

public class UIBuyPopup : MonoBehaviour
{
	public Player LeftCharacter;
	public Player RightCharacter;

	public TextMeshProUGUI NameText;

	public GameObject CoinPriceObject;
	public TextMeshProUGUI CoinPriceText;

	public GameObject BestScorePriceObject;
	public TextMeshProUGUI BestScorePriceText;

	public GameObject TotalScorePriceObject;
	public TextMeshProUGUI TotalScorePriceText;

	public GameObject JustScorePriceObject;
	public TextMeshProUGUI JustScorePriceText;

	public GameObject BuyConfirmButtonObject;
	public GameObject BuyCancelButtonObject;

	public GameObject OkButtonObject;

	public GameObject PlayButtonObject;
	public GameObject ShareButtonObject;

	public GameObject RibbonObject;
	public GameObject ResultObject;

	private int selectCharacterId;
	private System.Action mOnBuyComplete;

	/// <summary>
	/// Whether the callback is null picks the mode. isGacha and gachaFailed matter only in result
	/// mode, where they choose the sound, and a failed draw also hides the result panel.
	/// </summary>
	public void OpenBuyPopup(int id, System.Action onBuyComplete, bool isGacha = false, bool gachaFailed = false)
	{
		gameObject.SetActive(true);
		selectCharacterId = id;
		mOnBuyComplete = onBuyComplete;

		BuyConfirmButtonObject.SetActive(onBuyComplete != null);
		BuyCancelButtonObject.SetActive(onBuyComplete != null);

		OkButtonObject.SetActive(onBuyComplete == null);
		PlayButtonObject.SetActive(onBuyComplete == null);
		ShareButtonObject.SetActive(onBuyComplete == null);

		RibbonObject.SetActive(onBuyComplete == null);
		ResultObject.SetActive(onBuyComplete == null && gachaFailed == false);

		if (onBuyComplete == null)
		{
			if (isGacha == false)
			{
				SoundManager.Instance.PlaySound(SoundKind.BUY_CHARACTER_COMPLETE);
			}
			else
			{
				if (gachaFailed == false)
					SoundManager.Instance.PlaySound(SoundKind.GACHA_SUCCESS);
				else
					SoundManager.Instance.PlaySound(SoundKind.GACHA_FAIL);
			}
		}

		CharacterData data = CharacterTable.Instance.GetCharacterInfo(id);
		NameText.text = data.Name;

		// Only the idle sprites are copied from the loaded prefab. If a prefab name does not load,
		// that character's IdleSprites are left unchanged.
		Player player = Resources.Load<Player>(string.Format("Characters/{0}", data.LeftPrefabName));
		if (player != null)
		{
			LeftCharacter.IdleSprites = player.IdleSprites;
		}

		player = Resources.Load<Player>(string.Format("Characters/{0}", data.RightPrefabName));
		if (player != null)
		{
			RightCharacter.IdleSprites = player.IdleSprites;
		}

		// One price row is shown when PriceType is one of these four kinds, and its text is filled
		// below. Any other kind shows no price row.
		CoinPriceObject.SetActive(data.PriceType == PriceType.COIN);
		BestScorePriceObject.SetActive(data.PriceType == PriceType.BEST_SCORE);
		TotalScorePriceObject.SetActive(data.PriceType == PriceType.TOTAL_SCORE);
		JustScorePriceObject.SetActive(data.PriceType == PriceType.JUST_SCORE);

		if (data.PriceType == PriceType.COIN)
		{
			CoinPriceText.text = data.PriceCount.ToString();
		}
		else if (data.PriceType == PriceType.BEST_SCORE)
		{
			BestScorePriceText.text = data.PriceCount.ToString();
		}
		else if (data.PriceType == PriceType.TOTAL_SCORE)
		{
			TotalScorePriceText.text = data.PriceCount.ToString();
		}
		else if (data.PriceType == PriceType.JUST_SCORE)
		{
			JustScorePriceText.text = data.PriceCount.ToString();
		}
	}

	/// <summary>
	/// Runs on every close, including the brief deactivation in OnBuyCharacter just before it
	/// reopens in result mode.
	/// </summary>
	void OnDisable()
	{
		LeftCharacter.Reset();
		RightCharacter.Reset();
	}

	//Buy ok
	public void OnBuyCharacter()
	{
		// If DataManager refuses the purchase nothing happens, and the popup stays open in confirm
		// mode.
		if (DataManager.Instance.BuyCharacter(selectCharacterId) == true)
		{
			if (mOnBuyComplete != null)
			{
				mOnBuyComplete();
			}

			// Deactivating first runs OnDisable's character reset. Reopening with a null callback
			// then switches to result mode and plays the purchase sound.
			gameObject.SetActive(false);
			OpenBuyPopup(selectCharacterId, null);
		}
	}

	public void OnClickPlayButton()
	{
		if (DataManager.Instance.ChangeCharacter(selectCharacterId) == true)
		{
			GameSceneManager.Instance.ChangePlayer(selectCharacterId);
			// The showing game-over screen decides the path: EndGame(true) when it is active, and
			// the animator's StartGame trigger otherwise.
			if (GameSceneManager.Instance.GameOverObject.gameObject.activeSelf == true)
			{
				GameSceneManager.Instance.EndGame(true);
			}
			else
			{
				GameSceneManager.Instance.GameStateAnimator.SetTrigger("StartGame");
			}
		}

		// The popup closes even when ChangeCharacter fails.
		gameObject.SetActive(false);
	}
}
