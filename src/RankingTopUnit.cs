/*
 * Fills one leaderboard row from a ranking user record: name, score and power text, a flag sprite
 * and a trophy icon whose tier comes from the row's rank index. Setup must run before LoadTrophy,
 * because the tier is chosen from the idx it stores. Both images arrive through ResourceManager
 * callbacks. The power description popup is opened through UIManager, and its instance is kept so
 * OnCloseDescriptionUI can dismiss it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingTopUnit : MonoBehaviour
{
    SeniaLoginManager.RankingUserData rankingUser;
    int idx;

    public Text textName;
    public Text textPoint;
    public Image imgFlag;
    public Text textPower;

    DescriptionUI descriptionUI;

    public void Setup(int p_idx, SeniaLoginManager.RankingUserData p_rankingUser, string flagResoureceName)
    {
        idx = p_idx;
        rankingUser = p_rankingUser;

        textName.text = rankingUser.name;
        textPoint.text = rankingUser.score.ToString();
        textPower.text = rankingUser.power.ToString();

        // The flag image is set only when LoadFlagImg is called back, so the text fields are
        // already filled while the image is still loading.
        ResourceManager.instance.Load(flagResoureceName, LoadFlagImg);

        LoadTrophy();
    }
    /// <summary>
    /// The {0} placeholder takes the tier digit chosen in LoadTrophy, and LoadTrophy stores the
    /// formatted path back into this field.
    /// </summary>
    string ranking_icon_name = "RankingIcon/RankingIcon{0}";
    public void LoadTrophy()
    {

        // The tiers are rank 1 or lower to icon 1, ranks 2 to 10 to icon 2, 11 to 20 to icon 3, 21
        // to 50 to icon 4, and 51 and up to icon 5. For example, idx 15 gives
        // "RankingIcon/RankingIcon3".
        if (idx > 50)
        {
            ranking_icon_name = string.Format(ranking_icon_name, 5);
        }
        else if (idx > 20)
        {
            ranking_icon_name = string.Format(ranking_icon_name, 4);
        }
        else if (idx > 10)
        {
            ranking_icon_name = string.Format(ranking_icon_name, 3);
        }
        else if (idx > 1)
        {
            ranking_icon_name = string.Format(ranking_icon_name, 2);
        }
        else
        {
            ranking_icon_name = string.Format(ranking_icon_name, 1);
        }


        ResourceManager.instance.Load(ranking_icon_name, bui);
    }

    /// <summary>
    /// Builds a sprite over the whole texture with its pivot at the bottom-left corner, then sets
    /// the colour to white so the image shows untinted.
    /// </summary>
    void LoadFlagImg(Object obj)
    {
        Texture2D tex = obj as Texture2D;
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);

        imgFlag.sprite = sprite;
        imgFlag.color = Color.white;
    }

    public void OnOpenDescriptionUI()
    {
        UIManager.instance.OpenUI<DescriptionUI>("UI/ui_description",
            (ui) =>
            {
                descriptionUI = ui;

            // The popup's title and body come from localization keys, and it is placed at the
            // world position of the power text.
            descriptionUI.Setup(LocalizationManager.instance.GetString("UI_RANK_POWER_TITLE"),
                                 LocalizationManager.instance.GetString("UI_RANK_POWER_DESC"),
                                 textPower.transform.position);
            }
        );

    }

    public void OnCloseDescriptionUI()
    {
        if(descriptionUI != null)
        {
            descriptionUI.OnClickCloseBtn();
            descriptionUI = null;
        }
    }

    /// <summary>
    /// Puts the loaded trophy prefab under this row with its local layout kept (worldPositionStays
    /// false). It writes the rank number into the first Text found in the prefab, if there is one.
    /// </summary>
    void bui(Object obj)
    {
        GameObject go = Object.Instantiate(obj) as GameObject;
        go.transform.SetParent(transform, false);
        Text text = go.GetComponentInChildren<Text>();

        if (null != text)
        {
            text.text = idx.ToString();
        }
    }
}
