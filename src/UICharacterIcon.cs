/*
 * Shows a character icon with lock and new markers, choosing its sprite from the CharacterIcon
 * atlas by whether DataManager says the character is owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterIcon : MonoBehaviour
{
	public Image IconImage;
	public GameObject LockObj;
	public GameObject NewObj;

	public int Id { get; private set; }

	public void SetCharacter(int id, System.Action<int> clickAction)
	{
		Id = id;
		// The lambda captures id, so each click reports this icon's id to clickAction.
		GetComponent<Button>().onClick.AddListener(() =>
			{
				clickAction(id);
			});

		UpdateLock();
	}

	public void UpdateLock()
	{
		bool hasCharacter = DataManager.Instance.HasCharacter(Id);
		LockObj.SetActive(hasCharacter == false);

		Sprite sp = null;
		// Lookup falls back in order: the _l variant when not owned, then the plain icon, then
		// CharacterIcon_Empty. For unowned Id 3 it tries CharacterIcon3_l, then CharacterIcon3,
		// then CharacterIcon_Empty.
		if (hasCharacter == false)
		{
			sp = AtlasManager.GetSprite("CharacterIcon", string.Format("CharacterIcon{0}_l", Id));
		}

		if (sp == null)
		{
			sp = AtlasManager.GetSprite("CharacterIcon", "CharacterIcon" + Id);
		}

		if (sp == null)
		{
			sp = AtlasManager.GetSprite("CharacterIcon", "CharacterIcon_Empty");
		}

		IconImage.sprite = sp;

		// hasNew is true while the NewCharacter key is missing or at most zero. The marker shows
		// only for owned characters with Id above 1.
		bool hasNew = PlayerPrefs.GetInt("NewCharacter" + Id, 0) <= 0;
		NewObj.SetActive(Id > 1 && hasCharacter && hasNew);
	}
}
