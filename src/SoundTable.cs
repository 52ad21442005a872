/*
 * Loads sound settings from the Table/sound CSV into a lazily created singleton. Each row gives
 * kind, file name, volume, pitch and delay, in that order. Entries are kept both in a lookup keyed
 * by SoundKind and in a list in file order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundData
{
	public SoundKind Kind;
	public string FileName;
	public float Volume;
	public float Pitch;
	public float Delay;
}

public class SoundTable
{
	private static SoundTable _instance = null;
	public static SoundTable Instance
	{
        get
        {
            if (_instance == null)
            {
                return _instance = new SoundTable();
            }

            return _instance;
        }
    }

    public static void CreateInstance()
    {
        if (_instance == null)
        {
            _instance = new SoundTable();
        }
    }

	private Dictionary<SoundKind, SoundData> mSoundDataDic = new Dictionary<SoundKind, SoundData>();
    private List<SoundData> mSoundDataList = new List<SoundData>();

	private SoundTable ()
	{
		LoadTable();
	}

	private void LoadTable()
	{
		TextAsset text_asset = Resources.Load<TextAsset>("Table/sound");
		string[] lines = text_asset.text.Split('\n');

        // Row 0 is the header and blank lines are skipped; a row with fewer than five columns
        // throws.
        for (int i = 1; i < lines.Length; ++i)
        {
            if (lines[i].Length <= 0)
                continue;

            string[] contents = lines[i].Split(',');

            int index = 0;

            SoundData data = new SoundData();

            string kindStr = contents[index];
    		try{
                // Kind names match case-insensitively, and an unknown name becomes SoundKind.NONE
                // instead of stopping the load.
                data.Kind = (SoundKind)Enum.Parse(typeof(SoundKind), kindStr, true);
    		}catch{
                data.Kind = SoundKind.NONE;
    		}
            ++index;

            data.FileName = contents[index];
            ++index;

            // Volume is written in the file as a whole percentage, e.g. 80 becomes 0.8.
            data.Volume = StringUtil.ToInt(contents[index]) * 0.01f;
            ++index;

            data.Pitch = StringUtil.ToFloat(contents[index]);
            ++index;

			data.Delay = StringUtil.ToFloat(contents[index]);
			++index;

            // A later row with the same kind replaces the earlier one in the lookup, while the
            // list keeps both.
            mSoundDataDic[data.Kind] = data;
            mSoundDataList.Add(data);
        }
	}

	public SoundData GetSoundData(SoundKind kind)
	{
		SoundData data = null;
		// Leaves data null, so the caller gets null when no row maps to the kind.
		mSoundDataDic.TryGetValue(kind, out data);
		return data;
	}

	public List<SoundData> GetSoundList()
    {
        // Returns the internal list itself, so changes made by callers alter the table.
        return mSoundDataList;
    }
}
