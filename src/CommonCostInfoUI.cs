/*
 * Confirmation dialog whose title and description may contain cost-icon markers. Each marker is
 * cut out of the text and replaced by spaces, and it sets the sprite and local position of one
 * shared icon image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Text;

public class CommonCostInfoUI : CommonInfoUI
{
    public enum cost
    {
	    violet,
        count
    }

    public const string _PATH_ASSET = "UI/ui_commonCostInfo";

    public Image imgCost;
    public Sprite[] sprites = new Sprite[(int)cost.count];

    /// <summary>
    /// Matches markers such as [#violet 10,-5]. Group 1 is the cost name, and groups 2 and 3 are
    /// integers with an optional minus sign, used as the icon's x and y.
    /// </summary>
    Regex regex = new Regex(@"\[#(.+?) (\-{0,1}\d{0,}),(\-{0,1}\d{0,})]", RegexOptions.Singleline);

    //콜백을... 받아야하는구나 ㅡ_ ㅡ;;
    public override void Setup(string p_title,
        string p_desc = null,
        CommonUICallback p_YesBtnCb = null,
        CommonUICallback p_NoBtnCb = null)
    {
        YesBtn.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetString("COMMON_MSG_YES", false);
        if (p_NoBtnCb != null)
        {
            NoBtn.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetString("COMMON_MSG_CANCEL", false);
        }
        else
            NoBtn.gameObject.SetActive(false);

        // Null text leaves the current title or description as it is, because the field is only
        // written when text is given.
        if (p_title != null)
        {
            textTitle.text = GetOutputTextAndSetImg(p_title);
        }

        if (p_desc != null)
        {
            textDesc.text = GetOutputTextAndSetImg(p_desc);
        }


        YesBtnCb = p_YesBtnCb;
        NoBtnCb = p_NoBtnCb;

    }

    /// <summary>
    /// Rebuilds the text from the pieces between markers and puts eight spaces where each marker
    /// was, so "Pay [#violet 4,0] now" becomes "Pay ", eight spaces, then " now".
    /// </summary>
    private string GetOutputTextAndSetImg(string text)
    {
        StringBuilder sb = new StringBuilder();
        sb.Length = 0;
        int startIndex = 0;

        if (regex.IsMatch(text))
        {
            foreach (Match ma in regex.Matches(text))
            {
                // Enum.Parse throws if the marker name is not a member of cost.
                cost c = (cost)System.Enum.Parse(typeof(cost), ma.Groups[1].Value);
                // With several markers, each one overwrites the single icon, so the last marker's
                // sprite and position remain.
                imgCost.sprite = sprites[(int)c];
                imgCost.transform.localPosition = new Vector3(int.Parse(ma.Groups[2].Value), int.Parse(ma.Groups[3].Value), 0.0f);

                sb.Append(text.Substring(startIndex, ma.Index - startIndex));
                sb.Append("        ");
                startIndex = ma.Index + ma.Length;

            }
            // The icon is activated only when a marker was found; text without markers is returned
            // unchanged and the icon is not touched.
            imgCost.gameObject.SetActive(true);

            sb.Append(text.Substring(startIndex, text.Length - startIndex));

            return sb.ToString();
        }
        else
        {
            return text;
        }
    }
}
