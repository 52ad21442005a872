/*
 * Applies a font and localized text to a TextMeshProUGUI, using the no-outline font when NoOutLine
 * is set.
 */
using UnityEngine;
using TMPro;

public class UILocalizeText : MonoBehaviour
{
	public int TextIndex;

	public bool NoOutLine;

	private TextMeshProUGUI mTextMeshPro;

	/// <summary>
	/// Looks up the component on first access and caches it for later calls.
	/// </summary>
	public TextMeshProUGUI TextMeshPro
	{
		get
		{
			if (mTextMeshPro == null)
			{
				mTextMeshPro = GetComponent<TextMeshProUGUI>();
			}

			return mTextMeshPro;
		}
	}

	public void UpdateFont(TextMeshProFont font, TextMeshProFont fontNoOutline)
	{
		if (NoOutLine)
		{
			TextMeshPro.font = fontNoOutline;
		}
		else
		{
			TextMeshPro.font = font;
		}

		// A TextIndex of zero or below clears the text instead of looking it up in TextTable.
		if (TextIndex > 0)
		{
			TextMeshPro.text = TextTable.Instance.GetText(TextIndex);
		}
		else
		{
			TextMeshPro.text = string.Empty;
		}
	}
}
