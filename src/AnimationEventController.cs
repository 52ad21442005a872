/*
 * Forwards game-flow events to the game scene and sound managers, captures the main camera view
 * into a render texture, and shares captured images through an Android share sheet. TakeScreenShot
 * renders into ScreenShotTexture once, and ShareGameOver reads that texture later, so it shares
 * whatever the last capture held. ShareImage writes a PNG to persistent storage before handing it
 * to Android. Other public methods open the store page while recording a rating flag, and pass a
 * gacha result on to the buy popup.
 */
using System.IO;
using UnityEngine;

public class AnimationEventController : MonoBehaviour
{
    public RenderTexture ScreenShotTexture { get; private set; }

    public GameObject[] ScreenShotRemoveObjectList;
    public GameObject[] ScreenShotTempbjectList;

    public UIBuyPopup BuyPopup;
    public GameObject GachaPopup;

    private void Awake()
    {
        // Sized to the screen once, with a 24-bit depth buffer, so later resolution changes do not
        // resize it.
        ScreenShotTexture = new RenderTexture(Screen.width, Screen.height, 24);

        LanguageManager.Instance.UpdateAllLanguage();
    }

    private void OnStartPrepareGame()
    {
        SoundManager.Instance.PlaySound(SoundKind.GAME_START_UFO_SOUND, 0);
    }

    private void OnPrepareGame()
    {
        GameSceneManager.Instance.PrepareGame();
    }

    private void OnGameOver()
    {
        GameSceneManager.Instance.OnGameOver();
    }

    private void TakeScreenShot()
    {
        // The objects are switched before rendering so the captured frame leaves out
        // ScreenShotRemoveObjectList and includes ScreenShotTempbjectList; both lists are restored
        // straight after the single render.
        foreach (var obj in ScreenShotRemoveObjectList)
        {
            obj.SetActive(false);
        }

        foreach(var obj in ScreenShotTempbjectList)
        {
            obj.SetActive(true);
        }

        Camera.main.targetTexture = ScreenShotTexture;
        Camera.main.Render();
        // Clearing the target sends the camera back to the screen; otherwise it would keep drawing
        // only into the texture.
        Camera.main.targetTexture = null;

        foreach (var obj in ScreenShotRemoveObjectList)
        {
            obj.SetActive(true);
        }

        foreach (var obj in ScreenShotTempbjectList)
        {
            obj.SetActive(false);
        }

        SoundManager.Instance.PlaySound(SoundKind.GAMEOVER_SNAPSHOT, 0);
    }

    private void ShakeBrickRoot(float duration)
    {
        GameSceneManager.Instance.ShakeBrickRoot(duration);
    }

    private void ShakeGameLayer(float duration)
    {
        SoundManager.Instance.PlaySound(SoundKind.GAMEOVER_CRUSHED, 0);
        GameSceneManager.Instance.ShakeGameLayer(duration);
    }

    void ShareImage(RenderTexture renderTexture)
    {
        // ReadPixels copies from whichever render texture is active, so it must be set before the
        // read.
        RenderTexture.active = renderTexture;
        Texture2D screenShot = new Texture2D(ScreenShotTexture.width, ScreenShotTexture.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, ScreenShotTexture.width, ScreenShotTexture.height), 0, 0, false);

        // The file name is fixed, so each share overwrites the previous image.
        string path = Application.persistentDataPath + "/ScreenShot.png";
        var bytes = screenShot.EncodeToPNG();
        File.WriteAllBytes(path, bytes);
        // The Texture2D was only needed to encode the PNG, so it is released once the file is
        // written.
        RenderTexture.active = null;
        Destroy(screenShot);

        // The Android Java bridge is only used on device; in the editor the image is saved but not
        // shared.
        if (Application.isEditor == false)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            // Builds an ACTION_SEND intent carrying the file URI as EXTRA_STREAM with type
            // image/png, then wraps it in a chooser so the user picks the target app.
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "image/png");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share ScreenShot");
            currentActivity.Call("startActivity", chooser);
        }
    }

    void SaveImage(string path, Texture2D texture)
    {
        var bytes = texture.EncodeToPNG();
        File.WriteAllBytes(path, bytes);
    }

    public void ShareGameOver()
    {
        ShareImage(ScreenShotTexture);
    }

    /// <summary>
    /// Allocates a fresh render texture on each call; it is only read by ShareImage here and then
    /// destroyed.
    /// </summary>
    public void ShareCurrentScreen()
    {
        RenderTexture currentScreen = new RenderTexture(Screen.width, Screen.height, 24);
        Camera.main.targetTexture = currentScreen;
        Camera.main.Render();
        Camera.main.targetTexture = null;

        ShareImage(currentScreen);
        // ShareImage has already read and saved the pixels synchronously, so the texture can be
        // released here.
        Destroy(currentScreen);
    }

    public void OnClickRate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.CyriFen.InfiniteSmash");
        // Save writes the flag to storage immediately instead of waiting for a normal shutdown.
        PlayerPrefs.SetInt("Rate", 1);
        PlayerPrefs.Save();
    }

    public void GahcaResult()
    {
        // Closes the gacha popup first, then shows the buy popup with the character and failure
        // state held by DataManager.
        GachaPopup.gameObject.SetActive(false);
        BuyPopup.OpenBuyPopup(DataManager.Instance.GachaCharacter, null, true, DataManager.Instance.GachaFailed);
    }
}
