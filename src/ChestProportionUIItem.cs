/*
 * Fills one row of the drop-rate list: either a title line in textTitle, optionally with a glow
 * background sized to the text, or a two-column name and percentage pair whose positions and font
 * sizes are set per layout.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChestProportionUIItem : MonoBehaviour
{
    public Text textTitle;
    public Text textItemName;
    public Text textPercent;
    public Image imgGlowBg;
    private const float GLOW_BG_HEIGHT = 65;
    public void SetTitleText(string p_text, bool activeGlow = false)
    {
        textTitle.fontSize = 26;
        textTitle.text = p_text;
        if(activeGlow)
        {
            imgGlowBg.gameObject.SetActive(true);
            // The glow is as wide as the measured text plus padding, and a fixed 65 high.
            imgGlowBg.rectTransform.sizeDelta = new Vector2(GetTextWith(textTitle), GLOW_BG_HEIGHT); 
        }
    }
    public void SetTitleTextSmall(string p_text,int p_fontSize)
    {
        // Turning off best fit and allowing overflow keeps the given font size instead of letting
        // the text shrink to its box.
        textTitle.resizeTextForBestFit = false;
        textTitle.horizontalOverflow = HorizontalWrapMode.Overflow;
        textTitle.verticalOverflow = VerticalWrapMode.Overflow;
        textTitle.fontSize = p_fontSize;
        textTitle.text = p_text;
    }

    public void SetupDoubleText(string p_leftText, string p_rightText)
    {
        textItemName.transform.localPosition = new Vector3(-122f, 0f, 0f);
        textItemName.text = p_leftText;
        textPercent.transform.localPosition = new Vector3(8f, 0f, 0f);
        textPercent.text = p_rightText;
    }

    public void SetupDoubleText2(string p_leftText, string p_rightText)
    {
        textItemName.resizeTextForBestFit = false;
        textItemName.horizontalOverflow = HorizontalWrapMode.Overflow;
        textItemName.verticalOverflow = VerticalWrapMode.Overflow;

        textItemName.fontSize = 22;
        textPercent.fontSize = 22;
        // This layout spreads the columns further apart than SetupDoubleText does, at x −190 and
        // 90.
        textItemName.transform.localPosition = new Vector3(-190f, 0f, 0f);
        textItemName.text = p_leftText;
        textPercent.transform.localPosition = new Vector3(90f, 0f, 0f);
        textPercent.text = p_rightText;
    }
    private float GetTextWith(Text p_text)
    {
        Text tmpText = p_text;
        Font myFont = tmpText.font;
        // Glyphs must be requested at size 26, matching SetTitleText, before GetCharacterInfo can
        // report their advances; width starts at 150, so advances of 20, 20 and 10 give 200.
        myFont.RequestCharactersInTexture(tmpText.text, 26, FontStyle.Normal);

        float width = 150f;
        foreach (char _char in tmpText.text)
        {
            CharacterInfo characterInfo;
            myFont.GetCharacterInfo(_char, out characterInfo, 26);
            width += characterInfo.advance;
        }
        return width;
    }

}
