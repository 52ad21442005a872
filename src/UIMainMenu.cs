/*
 * Each time the menu is enabled, starts the main menu music and shows the best score as "BEST :
 * n".
 */
using UnityEngine;
using TMPro;

public class UIMainMenu : MonoBehaviour
{
	public TextMeshProUGUI BestScoreText;

	void OnEnable()
	{
		SoundManager.Instance.PlayBGM(SoundKind.BGM_MAINMENU);
		BestScoreText.text = string.Format("BEST : {0}", DataManager.Instance.BestScore);
	}
}
