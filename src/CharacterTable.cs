/*
 * Loads character rows from the Table/character CSV once, through a lazily created singleton. It
 * builds a lookup by id and a list sorted by OrderIndex. Enabled rows are also split by rareness
 * into normal and rare id pools, which GetRandomCharacterId draws from. Names are resolved through
 * TextTable each time they are read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterData
{
	public int Id;
	public int NameStrId;
	public string LeftPrefabName;
	public string RightPrefabName;
	public PriceType PriceType;
	public int PriceCount;
	public string IconSpriteName;
	public string BigIconSpriteName;
	public PreviewType PreviewType;
	public int OrderIndex;
	public bool Gachable;
	public int Index;

	public string Name { get { return TextTable.Instance.GetText(NameStrId); } }
}

public class CharacterTable
{
	private static CharacterTable _instance = null;
	public static CharacterTable Instance
	{
        get
        {
            if (_instance == null)
            {
                _instance = new CharacterTable();
            }

            return _instance;
        }
    }

    public static void CreateInstance()
    {
        if (_instance == null)
        {
            _instance = new CharacterTable();
        }
    }

	private Dictionary<int, CharacterData> mCharacterDataDic = new Dictionary<int, CharacterData>();
    public List<CharacterData> CharacterDataList = new List<CharacterData>();

    private List<int> mNormalCharacterList = new List<int>();
	private List<int> mRareCharacterList = new List<int>();

	private CharacterTable ()
	{
		LoadTable();
	}

	private void LoadTable()
	{
		TextAsset text_asset = Resources.Load<TextAsset>("Table/character");
		string[] lines = text_asset.text.Split('\n');

		// Row 0 is the header and blank lines are skipped; columns are read in a fixed order, so a
		// row with too few columns throws.
		for (int i = 1; i < lines.Length; ++i)
		{
			if (lines[i].Length <= 0)
				continue;

			string[] contents = lines[i].Split(',');

			int index = 0;

			CharacterData data = new CharacterData();

			data.Id = StringUtil.ToInt(contents[index]);
			++index;

			data.NameStrId = StringUtil.ToInt(contents[index]);
			++index;

			data.LeftPrefabName = contents[index];
			++index;

			data.RightPrefabName = contents[index];
			++index;

			data.PriceType = (PriceType)StringUtil.ToInt(contents[index]);
			++index;

			data.PriceCount = StringUtil.ToInt(contents[index]);
			++index;

			string spriteName = contents[index];
			// One sprite column yields both icon names, e.g. "hero" gives "hero_small" and
			// "hero_big".
			data.IconSpriteName = spriteName + "_small";
			data.BigIconSpriteName = spriteName + "_big";
			++index;

			data.PreviewType = (PreviewType)StringUtil.ToInt(contents[index]);
			++index;

			data.OrderIndex = StringUtil.ToInt(contents[index]);
			++index;

			bool status = (StringUtil.ToInt(contents[index]) == 1);
			++index;

			// Rows whose status column is not 1 are dropped here, before reaching the pools or the
			// lookup.
			if(!status)
				continue;

            int rareness = StringUtil.ToInt(contents[index]);
            if(rareness == 1)
            {
                mNormalCharacterList.Add(data.Id);
            }
            else if(rareness == 2)
            {
                mRareCharacterList.Add(data.Id);
            }

            // Only rareness 1 or 2 makes a character gachable; any other value keeps it out of
            // both pools.
            data.Gachable = (rareness >= 1 && rareness <= 2);
            ++index;

			// The pools are filled above this check, so a repeated id is added to its pool again
			// even though only its first row is kept.
			if(mCharacterDataDic.ContainsKey(data.Id))
				continue;
            mCharacterDataDic[data.Id] = data;
			CharacterDataList.Add(data);
		}

		// List.Sort is not stable, so rows with equal OrderIndex may come out in any order.
		CharacterDataList.Sort(
		  delegate(CharacterData a, CharacterData b) 
        	{
				if(a.OrderIndex < b.OrderIndex)
				{
					return -1;
				}
				else if(a.OrderIndex > b.OrderIndex)
	            {
					return 1;
	            }
				else
				{
					return 0;
				}
	        }
		);

        // Index is the 1-based position after sorting, e.g. the row with the lowest OrderIndex
        // gets 1.
        for (int i=0; i<CharacterDataList.Count; ++i)
        {
            CharacterDataList[i].Index = i+1;
        }
	}

	public CharacterData GetCharacterInfo(int id)
	{
		// Throws KeyNotFoundException for an id that was never loaded or whose row was disabled.
		return mCharacterDataDic[id];
	}

	public int GetRandomCharacterId()
	{
		// Range(0,100) returns 0 to 99, so 95 of 100 draws use the normal pool; if the chosen pool
		// is empty, indexing it throws.
		if(UnityEngine.Random.Range(0,100) < 95)
		{
			return mNormalCharacterList[UnityEngine.Random.Range(0,mNormalCharacterList.Count)];
		}
		else
		{
			return mRareCharacterList[UnityEngine.Random.Range(0,mRareCharacterList.Count)];
		}
	}
}
