/*
 * Fills one dialog row with a speaker name and a line of text in the player's current language,
 * and sizes the row for its layout group. Setup reads the language once into currentLanguage, and
 * GetLocalizationValue uses that cached value for both lookups. SetCurrentDialog shows the row and
 * switches its body text between a highlighted color pair and a normal one.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogUItem : MonoBehaviour
{
    public LayoutElement layoutElement;
    public Text textName;
    public Text textDialog;

    public int dialogStep;

    Language currentLanguage;

    public void Setup(DialogData data, int dialogStep)
    {
        // The language has to be cached before the two lookups, because GetLocalizationValue
        // switches on this field and not on the manager.
        currentLanguage = LocalizationManager.instance.CurrentLanguage;
        textName.text = GetLocalizationValue(data, 0);
        textDialog.text = GetLocalizationValue(data, 1);

        this.dialogStep = dialogStep;

        // Both texts are assigned first so their preferredHeight reflects the new strings. For
        // example, a name of 40 and a body of 90 give a row height of 40 + 90 + 10 = 100.
        layoutElement.preferredHeight = textName.preferredHeight + textDialog.preferredHeight + 10;
    }

    public void SetCurrentDialog(bool enable)
    {
        // The object is activated in both branches; the flag only chooses the text color and the
        // Outline effect color, so the text needs an Outline component.
        gameObject.SetActive(true);
        if (enable)
        {
            textDialog.color = new Color(255 / 255f, 241 / 255f, 190 / 255f);
            textDialog.GetComponent<Outline>().effectColor = new Color(75 / 255f, 8 / 255f, 0 / 255f);
        }
        else
        {
            textDialog.color = Color.white;
            textDialog.GetComponent<Outline>().effectColor = new Color(1 / 255f, 28 / 255f, 56 / 255f);
        }
    }

    /// <summary>
    /// An idx of 0 returns the name field and any other idx returns the body field. Only body
    /// strings have the literal two-character sequence backslash-n turned into a real line break. A
    /// language with no case falls through to value0/value1, the same fields used for Chinese_TW.
    /// </summary>
    private string GetLocalizationValue(DialogData data, int idx)
    {
        switch (currentLanguage)
        {
            case Language.Chinese_TW:
                if (idx == 0)
                {
                    return data.value0;
                }
                else
                {
                    return data.value1.Replace("\\n", "\n");
                }
            case Language.English:
                if (idx == 0)
                {
                    return data.english_value0;
                }
                else
                {
                    return data.english_value1.Replace("\\n", "\n");
                }
            case Language.Chinese_CN:
                if (idx == 0)
                {
                    return data.chinese_cn_value0;
                }
                else
                {
                    return data.chinese_cn_value1.Replace("\\n", "\n");
                }
            case Language.Japanese:
                if (idx == 0)
                {
                    return data.japanese_value0;
                }
                else
                {
                    return data.japanese_value1.Replace("\\n", "\n");
                }
            case Language.Korean:
                if (idx == 0)
                {
                    return data.korean_value0;
                }
                else
                {
                    return data.korean_value1.Replace("\\n", "\n");
                }
        }
        if (idx == 0)
        {
            return data.value0;
        }
        else
        {
            return data.value1.Replace("\\n", "\n");
        }
    }
}
