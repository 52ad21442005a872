/*
 * While open, the popup plays the gacha idle loop and hides the banner ad, and it restores both on
 * close. It shows the confirm and cancel buttons only when the player has at least 500 coins, and
 * otherwise shows a lone cancel button.
 */
using UnityEngine;

public class UIGachaPopup : MonoBehaviour
{
	public GameObject GachaConfirmButton;
	public GameObject GachaCancelButton;
	public GameObject CancelButton;

	public Animator SceneAnimator;


	void OnEnable()
	{
		bool enoughMoney = DataManager.Instance.Coin >= 500;
		GachaConfirmButton.SetActive(enoughMoney);
		GachaCancelButton.SetActive(enoughMoney);
		CancelButton.SetActive(enoughMoney == false);

		SoundManager.Instance.PlayLoopSound(SoundKind.GACHA_IDLE);
		AdManager.GetInstance().HideBanner();
	}

	void OnDisable()
	{
		SoundManager.Instance.StopLoopSound(SoundKind.GACHA_IDLE);
		AdManager.GetInstance().ShowBanner();
	}

	/// <summary>
	/// The play sound and the animator's Gacha trigger fire only when DataManager accepts the draw.
	/// </summary>
	public void TryGacha()
	{
		if (DataManager.Instance.TryGacha() == true)
		{
			SoundManager.Instance.PlaySound(SoundKind.GACHA_PLAY);
			SceneAnimator.SetTrigger("Gacha");
		}
	}
}
