/*
 * Freezes game time and plays the pause sound while shown, and sets the time scale back to 1 when
 * hidden.
 */
using UnityEngine;

public class UIPause : MonoBehaviour
{
	void OnEnable()
	{
		Time.timeScale = 0;
		SoundManager.Instance.PlaySound(SoundKind.PAUSE_SOUND);
	}

	void OnDisable()
	{
		Time.timeScale = 1;
	}
}
