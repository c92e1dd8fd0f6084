/*
 * Shows one chapter card in the story review list. setup stores the chapter, partner and sections,
 * clears lockState and starts a coroutine that works out which sections are locked. A main-tab
 * section is unlocked once its dialog id is in the player's read-story list. A sub-tab section is
 * unlocked when the player's unlocked partner has a rank of at least the section's reqValue. Each
 * locked section sets a bit in lockState, and the card is greyed and unclickable only if no
 * section is unlocked. OnClickBanner passes the sections and lockState to StoryReviewSubUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class StoryReviewUiUnit : MonoBehaviour
{
    const string BANNER_PATH = "MainStoryBanner/";
    const string CHARA_PATH = "CharaCut/";
    const string L10N_UI_STORY_REVIEW_UNLOCK_AMOUNT = "UI_STORY_REVIEW_UNLOCK_AMOUNT"; 

    protected const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    public Image Bg;
    public Transform bannerPos;

    public Text textTagName;

    public Text textTitleName;
    public RectTransform imgTitleBg;
    /// <summary>
    /// This is the extra title-background width for each character beyond two.
    /// </summary>
    const float sizeOneWord = 25f;

    public Image imgStoryTop;
    public Image bannerGrey;

    public Text textNickname;
    public Text textName;
    public Text textUnlockAmount;

    public Image imgCharaTop;
    public Transform CharaPos;

    public Text textLocker;
    public GameObject[] objLock;
    public GameObject[] objunLock;

    public Material greyMaterial;

    public GameObject[] objUnitType = new GameObject[2];
    
    ChapterData chapterData;
    PartnerData partnerData;

    Color fontColor_grey = new Color(25 / (float)255, 25 / (float)255, 25 / (float)255);
    Color CharaCutLockColor = new Color(100 / (float)255, 100 / (float)255, 100 / (float)255);

    /// <summary>
    /// This is the title background's width and height for a two-character name.
    /// </summary>
    Vector2 titleBgDefaultSize = new Vector2(220, 81);

    List<SectionData> listSectionData = new List<SectionData>();
    long lockState;

    int currentMap;

    bool isClick;
    public void setup(ChapterData p_chapterData, PartnerData p_partnerData, List<SectionData> p_listSectionData)
    {
        chapterData = p_chapterData;
        partnerData = p_partnerData;
        listSectionData = p_listSectionData;
        // lockState is cleared because SaveLockState only ever sets bits.
        lockState = 0;

        Timing.RunCoroutine(StartSetUnit());        
    }

    IEnumerator<float> StartSetUnit()
    {
        // The tab's enum value indexes objUnitType, which has two entries, so only tab values 0
        // and 1 fit.
        objUnitType[(int)chapterData.tab].SetActive(true);
        textTagName.text = chapterData.title;

        // isLock turns false as soon as any section is unlocked, so the card counts as locked only
        // when every section is locked, or when a sub chapter has no sections.
        bool isLock = true;

        int i = 0;
        int j = 0;
        switch (chapterData.tab)
        {
            case ChapterTable.Tab.main:
                {
                    for (j = 0; j < listSectionData.Count; j++)
                    {
                        SectionData sectionData = listSectionData[j];

                        // The section is unlocked once the player has read its dialog id.
                        if(SeniaPlayerData.instance.ListReadedStoryID.Contains(sectionData.dialog))
                        {
                            isLock = false;
                        }
                        else
                        {
                            SaveLockState(j);
                        }                        
                    }

                    if(isLock)
                    {
                        textLocker.text = chapterData.unlockText;

                        imgStoryTop.material = greyMaterial;
                        bannerGrey.gameObject.SetActive(true);
                    }
                    else
                    {
                        textTitleName.text = chapterData.name;

                        // For example, a five-character name gives a width of 220 + (5 - 2) * 25 =
                        // 295, and the height stays 81.
                        imgTitleBg.sizeDelta = new Vector2(titleBgDefaultSize.x + (textTitleName.text.Length - 2) * sizeOneWord, titleBgDefaultSize.y);
                    }
                }
                break;
            case ChapterTable.Tab.sub:
                {
                    if(listSectionData.Count > 0)
                    {
                        int count = 0;
                        // The partner is looked up through the first section's reqId. A null
                        // result means every section is saved as locked.
                        SeniaPartnerData seniaPartnerData = SeniaPlayerData.instance.GetUnlockPartnerData(listSectionData[0].reqId);

                        for (j = 0; j < listSectionData.Count; j++)
                        {                            
                            if(seniaPartnerData == null)
                            {
                                SaveLockState(j);
                            }
                            else
                            {
                                SectionData sectionData = listSectionData[j];

                                // For example, with partner rank 3 and reqValues 1, 3 and 5,
                                // sections 0 and 1 unlock, count becomes 2, and bit 2 gives a
                                // lockState of 4.
                                if (seniaPartnerData.rank >= sectionData.reqValue)
                                {
                                    isLock = false;
                                    count++;
                                }
                                else
                                {
                                    SaveLockState(j);
                                }
                            }                                                    
                        }

                        if (isLock)
                        {
                            textLocker.text = chapterData.unlockText;

                            imgCharaTop.material = greyMaterial;
                        }
                        else
                        {
                            // The localized format string is filled with the unlocked count and
                            // the total, such as 2 and 3.
                            textUnlockAmount.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_STORY_REVIEW_UNLOCK_AMOUNT, true), count, listSectionData.Count);
                            textName.text = partnerData.name;
                            textNickname.text = partnerData.skill1name;
                        }
                    }

                    // isLock no longer changes after the switch, so this callback sees its final
                    // value whenever it runs.
                    ResourceManager.instance.LoadGameObject<Transform>(CHARA_PATH + chapterData.chara, (chara) =>
                    {
                        if (null != chara)
                        {
                            chara.SetParent(CharaPos, false);

                            if (isLock)
                            {
                                chara.GetComponent<Image>().material = greyMaterial;
                                chara.GetComponent<Image>().color = CharaCutLockColor;
                            }
                        }
                    });
                }
                break;
        }

        ResourceManager.instance.LoadGameObject<Transform>(BANNER_PATH + chapterData.banner, (banner) =>
        {
            if (null != banner)
            {
                banner.SetParent(bannerPos, false);

                if (isLock)
                {
                    banner.GetComponent<Image>().material = greyMaterial;
                    // A locked card also gets a dark outline on the name text.
                    textName.GetComponent<Outline>().effectColor = fontColor_grey;
                }
            }
        });

        if (isLock)
        {
            // Leaving isClick true makes OnClickBanner return at once for a locked card.
            isClick = true;

            Bg.material = greyMaterial;

            textLocker.text = chapterData.unlockText;

            // In the locked state, objLock objects are hidden and objunLock objects are shown.
            for (i = 0; i < objLock.Length; ++i)
            {
                objLock[i].SetActive(!isLock);
            }

            for (i = 0; i < objunLock.Length; ++i)
            {
                objunLock[i].SetActive(isLock);
            }
        }

        yield return Timing.WaitForOneFrame;
    }

    /// <summary>
    /// Sets bit p_lockIdx using a long shift. For example, index 2 adds 4 to lockState.
    /// </summary>
    void SaveLockState(int p_lockIdx)
    {
        long state = 1;
        state <<= p_lockIdx;
        
        lockState |= state;
    }

    public void OnClickBanner()
    {
        // isClick also stops a second open before the first one's callback has cleared it.
        if (isClick)
            return;

        isClick = true;
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        UIManager.instance.OpenUI<StoryReviewSubUI>("UI/ui_story_review_sub", (ui) =>
        {
            isClick = false;
            // The sub UI receives the lock bitmask built in StartSetUnit, which tells it which
            // sections to show as locked.
            ui.Setup(chapterData.title, listSectionData, lockState);
        });
    }
}
