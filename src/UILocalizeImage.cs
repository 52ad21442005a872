/*
 * Swaps a RawImage's texture for a localized version from LocalizeImage resources, based on the
 * name of the texture it started with.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocalizeImage : MonoBehaviour
{
	private string mDefaultName;
	private RawImage mImage;

	/// <summary>
	/// Captures the starting texture name once, on first use, so later swaps still build paths from
	/// that name.
	/// </summary>
	private void Init()
	{
		if (mImage == null)
		{
			mImage = GetComponent<RawImage>();
			mDefaultName = mImage.texture.name;
		}
	}

	public void UpdateImage(Language language)
	{
		Init();

		string path;
		switch (language)
		{
			// Only KR and JP use a suffixed file. A texture named Logo loads LocalizeImage/Logo_JP
			// for JP, and every other language loads LocalizeImage/Logo.
			case Language.KR:
			case Language.JP:
				path = string.Format("LocalizeImage/{0}_{1}", mDefaultName, language);
				break;

			default:
				path = string.Format("LocalizeImage/{0}", mDefaultName);
				break;
		}

		mImage.texture = Resources.Load<Texture>(path);
	}
}
