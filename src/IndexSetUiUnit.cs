/*
 * Renders one entry of the skin/background picker. setup stores the entry data, lock flag, list
 * index and callback, then a coroutine loads the icon prefab by path and greys it when the entry
 * is locked. Character rows also show a tip marker from TipManager, which a click on an unlocked
 * row clears through PlayerPrefs. A click forwards the row index to the owning IndexSetUI and
 * broadcasts HomeTopChangeSetting, locked or not.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class IndexSetUiUnit : MonoBehaviour
{
    private IndexSetUI.OnClickUnitCallback m_cb;
    /// <summary>
    /// Each prefix is joined with indexSetData.icon to form the resource path.
    /// </summary>
    private const string BG_ICON_PATH = "LocationIcon/";
    private const string CHARA_ICON_PATH = "PartnerIcon/";

    private const string SOUNDFX_BTN_SOUND_CLICK = "btn_click";

    // Data
    private int idx;
    private bool isLock;
    private IndexSetData indexSetData;

    // Object
    public Transform iconPos;
    public Image imgBg;
    public Text textBgName;
    public GameObject imgTip;


    // Color
    private Color fontColor_grey = new Color(0.6235294117647059f, 0.6862745098039216f, 0.7529411764705882f);
    private Color fontColor_greyOutline = new Color(0.0196078431372549f, 0.1882352941176471f, 0.3764705882352941f);
    /// <summary>
    /// Applied to locked icons: white at 60% alpha.
    /// </summary>
    private Color imgColor_grey = new Color(1f, 1f, 1f, 0.6f);

    public IndexSetData m_IndexSetData
    {
        get { return indexSetData; }
    }

    public void setup(IndexSetData p_indexSetData, bool p_isLock, int p_idx, bool p_isSelect, IndexSetUI.OnClickUnitCallback p_cb)
    {
        indexSetData = p_indexSetData;
        isLock = p_isLock;
        idx = p_idx;
        // imgBg doubles as the selection highlight, and OnClickUnit checks it to ignore repeat
        // clicks.
        imgBg.enabled = p_isSelect;
        m_cb = p_cb;

        Timing.RunCoroutine(StartSetUnit());
    }

    IEnumerator<float> StartSetUnit()
    {
        switch (indexSetData.type)
        {
            case IndexSetTable.IndexSetType.defaultChara:
            case IndexSetTable.IndexSetType.chara:
                // set iconPos
                ResourceManager.instance.LoadGameObject<Transform>(CHARA_ICON_PATH + indexSetData.icon, (Transform icon) =>
                {
                    // The icon arrives through the load callback; a null icon leaves the row
                    // without an image or lock styling.
                    if (null != icon)
                    {
                        icon.SetParent(iconPos, false);

                        if (isLock)
                        {
                            icon.GetComponent<Image>().color = imgColor_grey;
                            // Locked rows drop the highlight even when selected, and never show a
                            // tip.
                            imgBg.enabled = false;
                            imgTip.SetActive(false);
                        }
                        else
                        {
                            // The tip is keyed by reqId, the same id OnClickUnit uses when it
                            // marks the tip as seen.
                            imgTip.SetActive(TipManager.instance.CheckSingleHomeTopSettingTip(indexSetData.reqId));
                        }
                    }
                });

                break;
            case IndexSetTable.IndexSetType.defaultBg:
            case IndexSetTable.IndexSetType.background:
                textBgName.text = indexSetData.name;

                // set iconPos
                ResourceManager.instance.LoadGameObject<Transform>(BG_ICON_PATH + indexSetData.icon, (Transform icon) =>
                {
                    if (null != icon)
                    {
                        icon.SetParent(iconPos, false);

                        if (isLock)
                        {
                            icon.GetComponent<Image>().color = imgColor_grey;
                            imgBg.enabled = false;

                        }
                    }
                });
                break;
        }

        yield return Timing.WaitForOneFrame;
    }

    public void UpdateBg(bool p_active)
    {
        imgBg.enabled = p_active;
    }

    public void OnClickUnit()
    {
        // A row that is already selected ignores the click.
        if (imgBg.enabled)
        {
            return;
        }
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);

        // For an unlocked character, writing 1 under the formatted key marks this entry's tip as
        // seen, and the marker is hidden at once.
        if (!isLock && indexSetData.type == IndexSetTable.IndexSetType.chara)
        {
            string key = string.Format(TipManager.instance.KEY_TIP_HOME_TOP_SETTTING, indexSetData.reqId);
            PlayerPrefs.SetInt(key, 1);
            imgTip.SetActive(false);
        }


        // m_cb must have been set through setup; it moves the parent's highlight to this row.
        m_cb(idx);


        // The event carries isLock, so listeners receive locked picks too.
        EventManager.instance.SendEvent(EventManager.EventID.HomeTopChangeSetting, indexSetData.id, isLock);
    }
}
