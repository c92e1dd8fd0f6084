/*
 * Shows one banner entry in a list of god realm stages. Setup stores the stage data, the
 * background and tag sprites, the lock state and the click callback, then starts a MEC coroutine.
 * The coroutine fills in the texts, loads the banner and character art under their anchors, and
 * either lights the BP cost markers or switches the unit to its locked look. Clicking an unlocked
 * banner plays a sound and opens the GodRealmUI detail window, passing on the same data and
 * callback. The isClick flag is shared by both paths, and locked units set it for good.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class FieldOfGodUiUnit : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the difficulty label, chosen by the switch on GodRealmTable.Difficulty
    /// in StartSetUnit; fairyqueen uses the field-specific key.
    /// </summary>
    private const string L10N_UI_MAIN_STORY_TEXT_EASY = "UI_MAIN_STORY_TEXT_EASY";
    private const string L10N_UI_MAIN_STORY_TEXT_NORMAL = "UI_MAIN_STORY_TEXT_NORMAL";
    private const string L10N_UI_MAIN_STORY_TEXT_HARD = "UI_MAIN_STORY_TEXT_HARD";
    private const string L10N_UI_MAIN_STORY_TEXT_NIGHTMARE = "UI_MAIN_STORY_TEXT_NIGHTMARE";
    private const string L10N_UI_FIELD_OF_GOD_VERY_DIFFICULTE = "UI_FIELD_OF_GOD_VERY_DIFFICULTE";

    private const string BANNER_PATH = "MainStoryBanner/";
    private const string CHARA_PATH = "CharaCut/";

    public Transform bannerPos;
    public Transform CharaPos;
    public Text textBossName;
    public Text textTag;
    public Text textLocker;
    public Text textDifficulty;
    public Image[] bgAndTag;
    /// <summary>
    /// Cost markers are switched on from index 0 up to the stage's bpCost, so a cost of 3 lights
    /// elements 0, 1 and 2 and leaves the rest as set in the scene.
    /// </summary>
    public GameObject[] cost = new GameObject[BP_COST_MAX];
    public Image bannerGrey;
    public GameObject[] objLock;
    public GameObject[] objunLock;
    public Material greyMaterial;

    private bool isLock;
    private GodRealmTab godRealmTab;
    private GodRealmData godRealmData;
    private string reqGodRealmBossName;
    /// <summary>
    /// Blocks repeat clicks while the detail window is opening, and stays true for locked units so
    /// their banner never opens it.
    /// </summary>
    private bool isClick = false;

    private const int BP_COST_MAX = 5;
    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    private FieldOfGodUI.OnClickBannerCallback m_cb;

    /// <summary>
    /// Overlay tints for the grey banner of a locked unit: area boss stages get alpha 0.54 and
    /// fairy stages 0.21.
    /// </summary>
    private Color bossLockBgColor = new Color(1f, 1f, 1f, 0.54f);
    private Color FairyLockBgColor = new Color(1f, 1f, 1f, 0.21f);
    /// <summary>
    /// Near-black tints for a locked unit's character art and for the outlines of its texts.
    /// </summary>
    private Color CharaCutLockColor = new Color(21f / 255f, 21f / 255f, 21f / 255f);
    private Color fontColor_grey = new Color(25f / 255f, 25f / 255f, 25f / 255f);

    // 세팅
    public void Setup(
        bool p_isLock,
        Sprite p_spriteBg,
        Sprite p_spriteTag,
        GodRealmData p_godRealmData,
        string p_reqGodRealmBossName,
        FieldOfGodUI.OnClickBannerCallback p_cb
        )
    {
        // param set
        isLock = p_isLock;
        bgAndTag[0].sprite = p_spriteBg;
        bgAndTag[1].sprite = p_spriteTag;
        // These fields must be set before the coroutine starts below, since it and its load
        // callbacks read them.
        godRealmData = p_godRealmData;
        reqGodRealmBossName = p_reqGodRealmBossName;
        godRealmTab = godRealmData.tab;
        m_cb = p_cb;

        // var set
        Timing.RunCoroutine(StartSetUnit());
    }

    IEnumerator<float> StartSetUnit()
    {
        int i = 0;

        // 텍스트 변경
        textBossName.text = godRealmData.name;
        textTag.text = godRealmData.title;
        // No default case, so a difficulty outside these five leaves the label as it was.
        switch (godRealmData.difficulty)
        {
            case GodRealmTable.Difficulty.easy:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_EASY);
                break;
            case GodRealmTable.Difficulty.normal:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NORMAL);
                break;
            case GodRealmTable.Difficulty.hard:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_HARD);
                break;
            case GodRealmTable.Difficulty.nightmare:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_MAIN_STORY_TEXT_NIGHTMARE);
                break;
            case GodRealmTable.Difficulty.fairyqueen:
                textDifficulty.text = LocalizationManager.instance.GetString(L10N_UI_FIELD_OF_GOD_VERY_DIFFICULTE);
                break;
        }

        // req resource
        // banner
        ResourceManager.instance.LoadGameObject<Transform>(BANNER_PATH + godRealmData.bg, (Transform banner) => {
            if (null != banner)
            {
                banner.SetParent(bannerPos, false);

                if (isLock)
                {
                    banner.GetComponent<Image>().material = greyMaterial;
                    // 텍스트 아웃라인 색상 변경으로 변경해 달라요 ㅠㅠ

                    textTag.GetComponent<Outline>().effectColor = fontColor_grey;
                    textBossName.GetComponent<Outline>().effectColor = fontColor_grey;
                    // 그레이 배너 이미지 추가 
                    bannerGrey.gameObject.SetActive(true);

                    // Tabs other than areaboss and fairy keep the overlay's existing colour.
                    switch (godRealmData.tab)
                    {
                        case GodRealmTab.areaboss:
                            bannerGrey.color = bossLockBgColor;
                            break;
                        case GodRealmTab.fairy:
                            bannerGrey.color = FairyLockBgColor;
                            break;
                    }
                }
            }
        });
        // chara
        ResourceManager.instance.LoadGameObject<Transform>(CHARA_PATH + godRealmData.chara, (Transform chara) => {
            if (null != chara)
            {
                chara.SetParent(CharaPos, false);

                if (isLock)
                    chara.GetComponent<Image>().color = CharaCutLockColor;
            }
        });

        // Unlocked units only show their cost; locked ones set isClick, show the name of the boss
        // needed to unlock, and turn objLock on and objunLock off.
        if (!isLock)
        {
            // BP 설정
            int costMax = godRealmData.bpCost;
            for (i = 0; i < costMax; i++)
            {
                cost[i].SetActive(true);
            }
        }
        else
        {
            isClick = true;
            textLocker.text = reqGodRealmBossName;
            for (i = 0; i < objLock.Length; i++)
            {
                objLock[i].SetActive(isLock);
            }
            for (i = 0; i < objunLock.Length; i++)
            {
                objunLock[i].SetActive(!isLock);
            }
        }

        // All the work happens before this single yield, so the coroutine ends on the next frame.
        yield return Timing.WaitForOneFrame;
    }

    // 배너 Click callback
    public void OnClickBanner()
    {
        // Returns while a previous open is still pending, or when the unit is locked.
        if (isClick)
        {
            return;
        }
        isClick = true;
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        UIManager.instance.OpenUI<GodRealmUI>("UI/ui_god_realm", delegate (GodRealmUI ui) {

            ui.Setup(godRealmData, m_cb);
            // The flag clears only once the window is set up, so taps before then are ignored.
            isClick = false;

        }, UIManager.TransferEffect.FADE, false);
    }
}
