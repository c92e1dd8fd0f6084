/*
 * Rolls the ending credits by tweening the rect's Y position to RollingPos over RollingTime
 * seconds, then closes the UI through the base close method when the tween completes.
 */
using UnityEngine;

//엔딩크래딧
public class EdStaffRollUI : ZalvanoUIBase
{
    // 위치
    public RectTransform rect;
    public float RollingPos = 2200f;
    public float RollingTime = 20f;
    public void Setup()
    {
        LeanTween.moveY(rect, RollingPos, RollingTime).setOnComplete(() => { OnEnd(); });
    }

    private void OnEnd()
    {
        base.OnClickCloseBtn();
    }
}
