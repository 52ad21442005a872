/*
 * Shows the best score with thousands separators whenever the popup is enabled.
 */
using UnityEngine;
using TMPro;

public class UINewRecrodPopup : MonoBehaviour
{
	public TextMeshProUGUI text;

	void OnEnable()
	{
		text.text = DataManager.Instance.BestScore.ToString("n0");
	}
}
