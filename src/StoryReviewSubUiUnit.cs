/*
 * Shows one section button. Setup stores its index, title, lock flag and callback. A locked unit
 * gets a coloured title and a non-interactable button. OnClickUnit reports the index to the
 * callback only when the unit is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryReviewSubUiUnit : MonoBehaviour
{
    public delegate void OnClickUnitCallback(int idx);
    OnClickUnitCallback m_cb;

    public Text textTitle;
    public Button btn;

    int idx;
    bool isLock;

    /// <summary>
    /// Despite its name, this colour is applied only to locked titles.
    /// </summary>
    Color fontColorInteractable = new Color(149 / (float)255, 208 / (float)255, 1f);

    public void Setup(int p_idx, string p_textTitle, bool p_isLock, OnClickUnitCallback p_cb)
    {
        idx = p_idx;
        textTitle.text = p_textTitle;
        isLock = p_isLock; 

        if(isLock)
        {
            textTitle.color = fontColorInteractable;
            btn.interactable = !isLock;
        }

        m_cb = p_cb;
    }

    public void OnClickUnit()
    {
        // This check blocks the click even if the button is interactable.
        if (isLock)
            return;

        if(m_cb != null)
        {
            m_cb(idx);
        }
    }
}
