/*
 * Shows one loading overlay, created from the LoadingLemon resource on first use and reused
 * afterward. The overlay hides itself once GoogleGameAPI reports ReadyToGame.
 */
using UnityEngine;

public class UILoadingLemon : MonoBehaviour
{
	static UILoadingLemon _instance = null;

	public static void ShowLoading()
	{
		if (_instance == null)
		{
			_instance = Instantiate(Resources.Load<UILoadingLemon>("LoadingLemon"));
		}

		_instance.gameObject.SetActive(true);
	}

	void Update()
	{
		if(GoogleGameAPI.Instance.ReadyToGame == true)
			gameObject.SetActive(false);
	}
}
