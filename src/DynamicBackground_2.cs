/*
 * Background variant that scrolls two container layers upward instead of sideways. SetBgWidth
 * fills them with copies of bg_1 and bg_2 placed along a rising diagonal, and the targets depend
 * on the area index.
 */
using UnityEngine;

public class DynamicBackground_2 : DynamicBackground
{
    public Transform offsetBg_1;
    public Transform offsetBg_2;
    public float scrollDownSpeed;

    Vector3 targetPos;

    public override void SetBgWidth(float width, int groupNum)
    {
        // Makes groupNum*2-1 copies per layer, so groupNum 2 gives indexes 1 to 3. The width
        // argument is not used.
        int maxCount = groupNum * 2;

        for (int index = 1; index < maxCount; ++index)
        {
            Transform tempTrans = Instantiate(bg_2);
            tempTrans.SetParent(offsetBg_2, false);
            // Each bg_2 copy steps 720 right and 125 up, so index 1 lands at (360, -208).
            tempTrans.localPosition = new Vector3(720.0f * index - 360, 125.0f * index - 333, 1.0f);
        }
        
        for (int index = 1; index < maxCount; ++index)
        {
            Transform tempTrans = Instantiate(bg_1);
            tempTrans.SetParent(offsetBg_1, false);
            // Each bg_1 copy steps 118 up from -833, so index 1 lands at (360, -715).
            tempTrans.localPosition = new Vector3(720.0f * index - 360, 118.0f * index - 833, 1.0f);
        }
    }

    public override void EnableScroll(bool isEnable, int areaPosIndex = 0)
    {
        isEnableScroll = isEnable;
        if (isEnableScroll == true)
        {
            // The target depends only on the area index: speed 10 and index 3 give y = 60.
            // Disabling scroll snaps both containers there.
            targetPos = new Vector3(0, scrollDownSpeed * 2 * areaPosIndex, 0);
        }
        else
        {
            offsetBg_1.localPosition = targetPos;
            offsetBg_2.localPosition = targetPos;
        }
    }

    public override void SetOffsetY(int areaPosIndex)
    {
        targetPos = new Vector3(0, scrollDownSpeed * 2 * areaPosIndex, 0);
        offsetBg_1.localPosition = targetPos;
        offsetBg_2.localPosition = targetPos;
    }

    public override void RevertOffsetY()
    {
        // Moves both containers back by four seconds of scrollDownSpeed travel.
        Vector3 offet = new Vector3(0, scrollDownSpeed * 4, 0);

        offsetBg_1.localPosition -= offet;
        offsetBg_2.localPosition -= offet;
    }

    /// <summary>
    /// Replaces the base Update without calling it, so no horizontal or automatic scrolling happens
    /// here.
    /// </summary>
    protected override void Update()
    {
        if (isEnableScroll == true)
        {
            Vector3 move = new Vector3(0, scrollDownSpeed * Time.deltaTime, 0);
            offsetBg_1.localPosition += move;
            offsetBg_2.localPosition += move;
        }
    }

}
