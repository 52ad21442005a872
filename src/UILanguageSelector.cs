/*
 * Maps each language to its UILanguage option among the children, including inactive ones. It
 * wires each option's button and marks the current language as selected. A click on a different
 * language switches LanguageManager, moves the selection and closes the selector.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILanguageSelector : MonoBehaviour
{
	public GameObject RootObj;
	private Dictionary<Language, UILanguage> mLanguageList = new Dictionary<Language, UILanguage>();

	void Awake()
	{
		UILanguage[] arr = GetComponentsInChildren<UILanguage>(true);
		for (int i = 0; i < arr.Length; ++i)
		{
			Language language = arr[i].Language;
			// Options set to MAX are skipped, so they get no click handler and no map entry.
			if (language == Language.MAX)
				continue;

			// language is a per-iteration local, so each lambda reports its own option.
			arr[i].Button.onClick.AddListener(() =>
				{
					OnClickLanguage(language);
				});

			mLanguageList[language] = arr[i];

			if (LanguageManager.Instance.CurrentLanguage == language)
			{
				arr[i].Select();
			}
		}
	}

	private void OnClickLanguage(Language language)
	{
		Language beforeLanguage = LanguageManager.Instance.CurrentLanguage;

		// Clicking the language that is already current does nothing and leaves the selector open.
		if (beforeLanguage != language)
		{
			SoundManager.Instance.PlaySound(SoundKind.BUTTON_NORMAL);
			LanguageManager.Instance.ChangeLanguage(language);

			// Both the previous and the chosen language need entries in the map, or the lookup
			// throws.
			mLanguageList[beforeLanguage].Deselect();
			mLanguageList[language].Select();

			gameObject.SetActive(false);
		}
	}
}
