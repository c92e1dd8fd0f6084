/*
 * Layered UI background. bg_1 stays still, bg_2 and bg_3 scroll right while scrolling is enabled,
 * and otherwise only bg_3 drifts at autoScrollSpeed_3. Every moved layer is wrapped by 720 units.
 * EnableScroll(true) records end positions and EnableScroll(false) snaps the layers to them.
 * FadeIn and FadeOut tint the layers with LeanTween.
 */
using UnityEngine;

public class DynamicBackground : MonoBehaviour
{
    public Transform bg_1;
    public Transform bg_2;
    public float scrollSpeed_2;

    public Transform bg_3;
    public float scrollSpeed_3;
    public float autoScrollSpeed_3;
    protected bool isEnableScroll = false;

    Vector3 targetPos_2;
    Vector3 targetPos_3;

    /// <summary>
    /// Wrap step used by RepositionBg; together with its -1080 and 360 limits it keeps a layer
    /// inside a band 1440 units wide.
    /// </summary>
    static readonly Vector3 BG_WIDTH = new Vector3(720, 0);

    protected virtual void Update()
    {
        if (isEnableScroll)
        {
            if (scrollSpeed_2 > 0.0f && bg_2 != null)
            {
                // Speed is in local units per second; at 100 and 60 fps a layer moves about 1.67
                // units per frame.
                bg_2.localPosition = bg_2.localPosition + new Vector3(scrollSpeed_2 * Time.deltaTime, 0.0f, 0.0f);
                RepositionBg(bg_2);
            }

            if (scrollSpeed_3 > 0.0f && bg_3 != null)
            {
                bg_3.localPosition = bg_3.localPosition + new Vector3(scrollSpeed_3 * Time.deltaTime, 0.0f, 0.0f);
                RepositionBg(bg_3);
            }
        }
        else
        {
            if (autoScrollSpeed_3 > 0.0f && bg_3 != null)
            {
                bg_3.localPosition = bg_3.localPosition + new Vector3(autoScrollSpeed_3 * Time.deltaTime, 0.0f, 0.0f);
                RepositionBg(bg_3);
            }
        }
    }

    public virtual void SetBgWidth(float width = 1012, int groupNum = 1)
    {
        RectTransform rect = bg_1.GetComponent<RectTransform>();
        var rectSize = rect.sizeDelta;
        // Every layer gets the same width while its height is kept; the default 1012 with 2 groups
        // gives 2024.
        float value = width * groupNum;
        bg_1.GetComponent<RectTransform>().sizeDelta = new Vector2(value, rectSize.y);

        if(bg_2 != null)
        {
            rectSize = bg_2.GetComponent<RectTransform>().sizeDelta;
            bg_2.GetComponent<RectTransform>().sizeDelta = new Vector2(value, rectSize.y);
            
        }

        if(bg_3 != null)
        {
            rectSize = bg_3.GetComponent<RectTransform>().sizeDelta;
            bg_3.GetComponent<RectTransform>().sizeDelta = new Vector2(value, rectSize.y);
         
        }

    }

    public virtual void EnableScroll(bool isEnable, int areaPosIndex = 0)
    {
        isEnableScroll = isEnable;
        if (isEnableScroll == true)
        {

            if (bg_2 != null)
            {
                // The target is two seconds of travel past the current position, so at speed 50 a
                // layer ends 100 units further right, however far it actually scrolled.
                targetPos_2 = bg_2.localPosition + new Vector3(scrollSpeed_2 * 2.0f, 0.0f, 0.0f);

            }
            if (bg_3 != null)
            {
                targetPos_3 = bg_3.localPosition + new Vector3(scrollSpeed_3 * 2.0f, 0.0f, 0.0f);

            }
        }
        else
        {
            if (bg_2 != null)
            {
                // Wrapping after the snap brings a target that lies beyond the limits back inside
                // the band.
                bg_2.localPosition = targetPos_2;
                RepositionBg(bg_2);
            }
            if (bg_3 != null)
            {
                bg_3.localPosition = targetPos_3;
                RepositionBg(bg_3);
            }
        }
    }
    
    /// <summary>
    /// Empty hooks that DynamicBackground_2 overrides for its vertical offsets.
    /// </summary>
    public virtual void SetOffsetY(int areaPosIndex)
    { }

    public virtual void RevertOffsetY()
    { }

    protected void RepositionBg(Transform bg)
    {
        Vector3 bgLocalPos = bg.localPosition;
        // Each call moves at most one 720 step: x = -1100 becomes -380, and x = 400 becomes -320.
        if (bgLocalPos.x <= -1080)
        {
            bg.localPosition += BG_WIDTH;
        }
        else if (bg.localPosition.x >= 360)
        {
            bg.localPosition -= BG_WIDTH;
        }
    }

    public void FadeIn(float p_time)
    {
        if (null != bg_1)
        {
            // Tweens each layer present toward white over p_time seconds; FadeOut does the same
            // toward black.
            LeanTween.color(bg_1.GetComponent<RectTransform>(), Color.white, p_time);
        }
        if (null != bg_2)
        {
            LeanTween.color(bg_2.GetComponent<RectTransform>(), Color.white, p_time);
        }
        if (null != bg_3)
        {
            LeanTween.color(bg_3.GetComponent<RectTransform>(), Color.white, p_time);
        }
    }

    public void FadeOut(float p_time)
    {
        if (null != bg_1)
        {
            LeanTween.color(bg_1.GetComponent<RectTransform>(), Color.black, p_time);
        }
        if (null != bg_2)
        {
            LeanTween.color(bg_2.GetComponent<RectTransform>(), Color.black, p_time);
        }
        if (null != bg_3)
        {
            LeanTween.color(bg_3.GetComponent<RectTransform>(), Color.black, p_time);
        }
    }
}
