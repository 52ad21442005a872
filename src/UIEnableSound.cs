/*
 * Plays the sound chosen by Kind each time the object is enabled.
 */
using UnityEngine;

public class UIEnableSound : MonoBehaviour
{
	public SoundKind Kind;

	void OnEnable()
	{
		SoundManager.Instance.PlaySound(Kind);
	}
}
