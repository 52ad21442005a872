using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop panel: one icon per character, in table order. A click previews the character on
/// stage, then selects it when owned or offers it in the buy popup when not.
/// </summary>
public class UIShop : MonoBehaviour
{
	public UICharacterIcon IconPrefab;
	public Transform IconRoot;
	public UIBuyPopup BuyPopup;

	private List<UICharacterIcon> mIconList = new List<UICharacterIcon>();

	void OnEnable()
	{
		if (mIconList.Count == 0)
		{
			foreach (CharacterData data in CharacterTable.Instance.CharacterDataList)
			{
				UICharacterIcon icon = Instantiate(IconPrefab);
				icon.name = IconPrefab.name;
				icon.transform.SetParent(IconRoot);
				icon.transform.localScale = Vector3.one;
				icon.SetCharacter(data.Id, OnClickCharacter);
				mIconList.Add(icon);
			}
		}

		UpdateIcons();
	}

	void OnDisable()
	{
		// Leaving the shop puts the last played character back on stage; the scene may already be
		// torn down.
		if (GameSceneManager.Instance != null)
		{
			GameSceneManager.Instance.ChangePlayer(DataManager.Instance.LastPlayCharacter);
		}
	}

	void UpdateIcons()
	{
		foreach (UICharacterIcon icon in mIconList)
		{
			icon.UpdateLock();
		}
	}

	void OnClickCharacter(int id)
	{
		PlayerPrefs.SetInt("NewCharacter" + id, 1);
		GameSceneManager.Instance.ChangePlayer(id);

		if (DataManager.Instance.HasCharacter(id))
		{
			DataManager.Instance.ChangeCharacter(id);
			DataManager.Instance.SaveGame();
		}
		else
		{
			BuyPopup.OpenBuyPopup(id, UpdateIcons);
		}

		foreach (UICharacterIcon icon in mIconList)
		{
			if (icon.Id == id)
				icon.UpdateLock();
		}
	}
}
