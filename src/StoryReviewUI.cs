/*
 * Shows the chapter list for a tab. Setup stores the tab and starts a coroutine that destroys the
 * current rows and builds one row per chapter of that tab. Each row gets its chapter's sections,
 * plus the partner named by the first section's reqId. OnClickTagBtn highlights the chosen tag and
 * calls Setup again, and OnDestroy stops a rebuild that is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class StoryReviewUI : ZalvanoUIBase
{
    const string L10N_UI_MAIN_STORY_LOCK_MSG = "UI_MAIN_STORY_LOCK_MSG";

    public StoryReviewUiUnit unit;
    public Transform content;
    public GameObject[] tags_active;
    public Text[] tags_name;
    List<StoryReviewUiUnit> units = new List<StoryReviewUiUnit>();
    ChapterTable.Tab tab;
    CoroutineHandle coroutineStartSetUI;

    const int fontSize_big = 32;
    const int fontSize_small = 30;

    public void Setup(ChapterTable.Tab p_tab)
    {
        tab = p_tab;
        // The handle is kept so OnDestroy can stop the coroutine.
        coroutineStartSetUI = Timing.RunCoroutine(StartSetUI());
    }

    IEnumerator<float> StartSetUI()
    {
        // The old rows are destroyed first, so switching tabs does not stack a second list on the
        // first.
        if (units.Count > 0)
        {
            for (int i = 0; i < units.Count; i++)
            {
                Destroy(units[i].gameObject);
            }
            units.Clear();
        }

        ChapterTable chapterTable = TableManager.instance.GetLoadedTable<ChapterTable>("chapter");
        SectionTable sectionTable = TableManager.instance.GetLoadedTable<SectionTable>("section");
        PartnerTable partnerTable = TableManager.instance.GetLoadedTable<PartnerTable>("partner");

        List<ChapterData> tempList = chapterTable.GetChapterDataList(tab);

        for (int i = 0; i < tempList.Count; i++)
        {
            StoryReviewUiUnit go = Instantiate(unit);
            go.gameObject.SetActive(true);
            go.transform.SetParent(content, false);
            units.Add(go);

            ChapterData chapterData = tempList[i];
            List<SectionData> sectionList = new List<SectionData>();
            sectionList = sectionTable.GetSectionDataList(chapterData.id);

            PartnerData partnerData = null;

            // The partner is found only when the chapter has a first section and that section's
            // reqId is in the partner table. Otherwise null is passed to the row.
            if (sectionList.Count > 0 && partnerTable.dicTableData.ContainsKey(sectionList[0].reqId))
            {
                partnerData = partnerTable.dicTableData[sectionList[0].reqId];
            }

            go.setup(chapterData, partnerData, sectionList);
        }

        yield return Timing.WaitForOneFrame;
    }

    public void OnClickTagBtn(int p_tab)
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        int idx = 0;

        for(idx=0; idx < tags_active.Length; ++idx)
        {
            // Tag index i matches tab value i, so tags_active and tags_name must follow the order
            // of the tab values and have the same length.
            bool isActive = p_tab == idx;
            tags_active[idx].SetActive(isActive);
            // The selected tag's text can grow to 32, and the others are capped at 30.
            tags_name[idx].resizeTextMaxSize = !isActive ? fontSize_small : fontSize_big;
        }

        Setup((ChapterTable.Tab)p_tab);
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }

    protected override void OnDestroy()
    {
        // Stopping the coroutine here keeps it from working on rows after this UI is destroyed.
        if (coroutineStartSetUI.IsValid)
        {
            Timing.KillCoroutines(coroutineStartSetUI);
        }
        base.OnDestroy();
    }


}
