/*
 * Holds one language option's button and toggles its selected and deselected visuals.
 * UILanguageSelector wires the button and calls Select and Deselect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILanguage : MonoBehaviour
{
	public Language Language;
	public GameObject SelectObj;
	public GameObject DeselectObj;
	public Button Button;

	public void Select()
	{
		SelectObj.SetActive(true);
		DeselectObj.SetActive(false);
	}

	public void Deselect()
	{
		SelectObj.SetActive(false);
		DeselectObj.SetActive(true);
	}
}
