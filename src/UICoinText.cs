/*
 * Shows the coin count with thousands separators and registers as DataManager's coin-change
 * callback. The assignment replaces any handler set earlier, and each change refreshes the text
 * and plays CoinTweener.
 */
using UnityEngine;
using TMPro;

public class UICoinText : MonoBehaviour
{
	public ITweener CoinTweener;
	private TextMeshProUGUI mTextMesh;

	void Awake()
	{
		mTextMesh = GetComponent<TextMeshProUGUI>();
		mTextMesh.text = DataManager.Instance.Coin.ToString("n0");
		DataManager.Instance.OnChangeCoinValue = OnChangeCoin;
	}

	void OnChangeCoin(int coin)
	{
		mTextMesh.text = coin.ToString("n0");
		CoinTweener.Play();
	}
}
