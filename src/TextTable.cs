using UnityEngine;
using System;
using System.Collections.Generic;

public class TextTable
{
	private static TextTable _instance = null;
	public static TextTable Instance
	{
        get
        {
            if (_instance == null)
            {
                return _instance = new TextTable();
            }

            return _instance;
        }
    }

    public static void CreateInstance()
    {
        if (_instance == null)
        {
            _instance = new TextTable();
        }
    }

	/// <summary>
	/// There is one dictionary per language, indexed by the integer value of the current language.
	/// </summary>
	private List<Dictionary<int, string>> mTextTableDic = new List<Dictionary<int, string>>();

	private TextTable ()
	{
		// One dictionary per Language value, matching the language columns in the CSV.
		for (int i = 0; i < (int)Language.MAX; i++)
		{
			mTextTableDic.Add(new Dictionary<int, string>());
		}

		LoadTable();
	}

	private void LoadTable()
	{
		TextAsset text_asset = Resources.Load<TextAsset>("Table/text");
		string[] lines = text_asset.text.Split('\n');

		for (int i = 1; i < lines.Length; ++i)
		{
			if (lines[i].Length <= 0)
				continue;

			string[] contents = lines[i].Split(',');

			int index = 0;
            int id = StringUtil.ToInt(contents[index]);
			++index;

			// Every row must have a text column per language after the id, or this throws. Text
			// containing commas splits into extra columns.
			for (int j = 0; j < (int)Language.MAX; j++)
			{
				mTextTableDic[j][id] = contents[index];
				++index;
			}
		}
	}

	public string GetText(int id)
	{
		string text;
		if(mTextTableDic[(int)LanguageManager.Instance.CurrentLanguage].TryGetValue(id, out text))
		{
			return text;
		}

		// A missing id shows a placeholder message instead of throwing.
		return string.Format("{0} is not exist.", id);
	}
}
