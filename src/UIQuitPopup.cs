/*
 * On each enable, shows the game-over sprite of either the left or the right player, picked at
 * random with equal odds, and offers a quit action.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuitPopup : MonoBehaviour
{
	public Image CharacterImage;

	void OnEnable()
	{
		// The integer overload of Random.Range excludes its upper bound, so this yields 0 or 1.
		if (Random.Range(0, 2) == 0)
		{
			CharacterImage.sprite = GameSceneManager.Instance.LeftPlayer.GameOverSprite;
		}
		else
		{
			CharacterImage.sprite = GameSceneManager.Instance.RightPlayer.GameOverSprite;
		}
	}

	public void QuitApplication()
	{
		Application.Quit();
	}
}
