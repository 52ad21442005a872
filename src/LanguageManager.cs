/*
 * Chooses the UI language, either from a saved choice or from the device language, and applies it
 * by swapping fonts and images on localized components under the object named Canvas. The instance
 * is created on first access of Instance. A change is written to PlayerPrefs before the scene is
 * refreshed, so the next launch starts in the chosen language.
 */
using UnityEngine;
using TMPro;

public class LanguageManager
{
    private static LanguageManager _instance;
    public static LanguageManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new LanguageManager();

            return _instance;
        }
    }

    private Language mCurrentLanguage;
    public Language CurrentLanguage { get { return mCurrentLanguage; } }

    LanguageManager()
    {
        int intData = PlayerPrefs.GetInt("Language", -1);
        // A missing or out-of-range stored value falls back to the device language.
        if (intData < 0 || intData >= (int)Language.MAX)
        {
            mCurrentLanguage = GetSystemLanguage();
        }
        else
            mCurrentLanguage = (Language)intData;
    }

    Language GetSystemLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
                return Language.KR;
            case SystemLanguage.Japanese:
                return Language.JP;
            case SystemLanguage.Chinese:
            // Generic Chinese is treated as Simplified; any language without a case, English
            // included, falls back to EN.
            case SystemLanguage.ChineseSimplified:
                return Language.SC;
            case SystemLanguage.ChineseTraditional:
                return Language.TC;
            case SystemLanguage.Arabic:
                return Language.AR;
            case SystemLanguage.Italian:
                return Language.IT;
            case SystemLanguage.German:
                return Language.DE;
            case SystemLanguage.French:
                return Language.FR;
            case SystemLanguage.Turkish:
                return Language.TR;
            case SystemLanguage.Dutch:
                return Language.NL;
            case SystemLanguage.Portuguese:
                return Language.PT;
            case SystemLanguage.Russian:
                return Language.RU;
            case SystemLanguage.Spanish:
                return Language.ES;
            default:
                return Language.EN;
        }
    }
    public void ChangeLanguage(Language language)
    {
        mCurrentLanguage = language;
        PlayerPrefs.SetInt("Language", (int)mCurrentLanguage);
        PlayerPrefs.Save();

        UpdateAllLanguage();
    }
    public void UpdateAllLanguage()
    {
        GameObject inCanvas = GameObject.Find("Canvas");
        if (inCanvas != null)
        {
            // Each text receives both variants, the outlined font and the plain one. The search
            // includes inactive children, so hidden panels are already updated when they appear.
            TextMeshProFont fontFile = GetFontFile(mCurrentLanguage, true);
            TextMeshProFont fontFileNoOutline = GetFontFile(mCurrentLanguage, false);

            UILocalizeText[] textList = inCanvas.GetComponentsInChildren<UILocalizeText>(true);
            foreach (UILocalizeText localizeText in textList)
            {
                localizeText.UpdateFont(fontFile, fontFileNoOutline);
            }

            UILocalizeImage[] imageList = inCanvas.GetComponentsInChildren<UILocalizeImage>(true);
            foreach (UILocalizeImage localizeImage in imageList)
            {
                localizeImage.UpdateImage(mCurrentLanguage);
            }
        }

        // Runs even when no Canvas is found, freeing fonts and images that the swap left
        // unreferenced.
        Resources.UnloadUnusedAssets();
    }

    TextMeshProFont GetFontFile(Language language, bool withOutline)
    {
        // Paths are built from parts: outlined English is "LocalizeFont/NotoSans" and plain
        // Japanese is "LocalizeFont/NotoSans_NoOutline_JP". Only the five listed languages have
        // their own font file; all others share the base one.
        string fontFilePath = "NotoSans";
        if (withOutline == false)
            fontFilePath += "_NoOutline";
        switch (language)
        {
            case Language.KR:
            case Language.JP:
            case Language.SC:
            case Language.TC:
            case Language.AR:
                fontFilePath += "_" + language.ToString();
                break;
        }

        return Resources.Load<TextMeshProFont>("LocalizeFont/" + fontFilePath);
    }
}
