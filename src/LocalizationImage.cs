/*
 * Sets an Image's sprite once at Start to match the current language, picking it from a serialized
 * array by fixed index.
 */
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.UI;


public class LocalizationImage : MonoBehaviour
{
    [SerializeField]
    private Image thisImage = default;

    [SerializeField]
    private Sprite[] listLocalizationSprite = default;

    void Start()
    {
        // Array order must be Chinese_TW, Chinese_CN, Japanese, English, Korean at indices 0 to 4;
        // any other language keeps the scene's sprite, and later SetLanguage calls do not update
        // it.
        switch (LocalizationManager.instance.CurrentLanguage)
        {
            case Language.Chinese_TW:
                thisImage.sprite = listLocalizationSprite[0];
                break;

            case Language.Chinese_CN:
                thisImage.sprite = listLocalizationSprite[1];
                break;

            case Language.Japanese:
                thisImage.sprite = listLocalizationSprite[2];
                break;

            case Language.English:
                thisImage.sprite = listLocalizationSprite[3];
                break;

            case Language.Korean:
                thisImage.sprite = listLocalizationSprite[4];
                break;

            default:
                break;
        }
    }
}
