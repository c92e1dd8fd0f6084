/*
 * Lists the sections of one chapter as buttons and locks them from the bitmask passed by the
 * caller. Clicking an unlocked section hides every UI under the UI parent, loads the dialog
 * manager and plays that section's dialog. All of those UIs are shown again when the dialog ends.
 * isClick blocks further clicks from the first click until the dialog's end callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class StoryReviewSubUI : ZalvanoUIBase
{
    public StoryReviewSubUiUnit unit;
    public Transform content;
    public Text textTitle;
    long lockState;
    List<SectionData> listSectionData = new List<SectionData>();
    List<StoryReviewSubUiUnit> units = new List<StoryReviewSubUiUnit>();
    bool isClick; // double click check 

    public void Setup(string strTitle, List<SectionData> p_listSectionData, long p_lockState)
    {
        textTitle.text = strTitle;

        lockState = p_lockState;
        listSectionData = p_listSectionData;

        // The units are built in a coroutine after the title and data are stored, and StartSetUI
        // reads both of them.
        Timing.RunCoroutine(StartSetUI());
    }

    IEnumerator<float> StartSetUI()
    {
        int idx = 0;
        for (idx = 0; idx < listSectionData.Count; idx++)
        {
            SectionData tempData = listSectionData[idx];

            StoryReviewSubUiUnit go = Instantiate(unit);
            go.gameObject.SetActive(true);
            go.transform.SetParent(content, false);
            units.Add(go);

            // This local hides the textTitle field. Locked sections show their unlock text, and
            // unlocked ones show "title name".
            string textTitle = string.Empty;
            if (IsLock(idx))
            {
                textTitle = tempData.unlockText;
                go.Setup(idx, textTitle, true, OnClickSubCb);
            }
            else
            {
                textTitle = string.Format("{0} {1}", tempData.title, tempData.name);
                go.Setup(idx, textTitle, false, OnClickSubCb);
            }
        }
        yield return Timing.WaitForOneFrame;
    }

    bool IsLock(int idx)
    {
        // Bit idx of lockState marks section idx as locked. For example, a lockState of 5 (binary
        // 101) locks sections 0 and 2.
        long state = 1 << idx;
        return (lockState & state) == state ;
    }

    void OnClickSubCb(int idx)
    {
        if (isClick)
            return;

        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
        isClick = true;
        SectionData tempData = listSectionData[idx];

        if (null != tempData)
        {
            // The set of UIs is taken before the load, so the dialog end callback shows exactly
            // the same objects that were hidden.
            ZalvanoUIBase [] UIs = UIManager.instance.UIParent.GetComponentsInChildren<ZalvanoUIBase>();
            ResourceManager.instance.LoadGameObject<DialogManager2>("Dialog/DialogManager2", comp =>
            {

                for (int i = 0; i < UIs.Length; i++)
                {
                    UIs[i].gameObject.SetActive(false);
                }


                // isClick is cleared only in this end callback, so no other section can start
                // while a dialog is playing.
                comp.StartDialog(tempData.dialog, dialogID =>
                {
                    isClick = false;
                    for (int i = 0; i < UIs.Length; i++)
                    {
                        UIs[i].gameObject.SetActive(true);
                    }
                },false);
            });
        }
        else
        {
            // Without this reset, a null section would leave every button blocked.
            isClick = false;
        }
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        base.OnClickCloseBtn();
    }
}
