/*
 * Awake caps the frame rate at 60 and creates the sound table. Start then waits until
 * GoogleGameAPI is ready, plays the logo sound for its full length, and loads scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogoSceneManager : MonoBehaviour
{
    private void Awake()
    {
        Application.targetFrameRate = 60;

        SoundTable.CreateInstance();
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);

        while (GoogleGameAPI.Instance.ReadyToGame == false)
        {
            yield return null;
        }

        var soundTime = SoundManager.Instance.PlaySound(SoundKind.LOGO_SOUND);
        yield return new WaitForSeconds(soundTime);

        Application.LoadLevel(1);
    }
}
