/*
 * Keeps a two-state switch drawn as a Slider. Setup sets the state and jumps the slider straight
 * to 1 or 0 without raising onSliderToggle. A click flips the state, raises onSliderToggle with
 * the new value, and tweens the slider there over 0.1 seconds with LeanTween.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 動畫開啟與關閉
public class SettingsToggleSlider : MonoBehaviour
{
    const float MAX_VALUE = 1f;  // opened
    const float MIN_VALUE = 0f;  // closed 
    const float TWEEN_TIME = 0.1f; // 開關速度

    public Slider slider;

    public OnSliderToggle onSliderToggle;
    [System.Serializable]
    public class OnSliderToggle : UnityEvent<SettingsToggleSlider, bool>
    {
    }

    // 目前布林值
    private bool toggleEnable;

    # region Setup
    // 設定UI 
    public void Setup(int enable)
    {
        // Only 1 counts as on; 0, 2 or -1 all set the switch off.
        if (enable == 1) {
            Setup(true);
        } else {
            Setup(false);
        }
    }

    public void Setup(bool enable)
    {
        toggleEnable = enable;

        if (toggleEnable) {
            slider.value = MAX_VALUE;
        } else {
            slider.value = MIN_VALUE;
        }
    }

    # endregion

    // 滑動開關
    void ToggleSlider(bool enable)
    {
        toggleEnable = enable;
        // Listeners hear the new state at once, before the slider animation starts.
        if (onSliderToggle != null)
            onSliderToggle.Invoke(this, toggleEnable);

        // Cancels any running tween on the slider, so a quick second click starts from the current
        // value instead of running alongside the first tween.
        LeanTween.cancel(slider.gameObject);

        if (toggleEnable) {
            LeanTween.value(slider.gameObject, OnTweenSlider, slider.value, MAX_VALUE, TWEEN_TIME);
        } else {
            LeanTween.value(slider.gameObject, OnTweenSlider, slider.value, MIN_VALUE, TWEEN_TIME);
        }
    }

    void OnTweenSlider(float value)
    {
        slider.value = value;
    }

    #region Button

    public void OnClickToggleSilder()
    {
        ToggleSlider(!toggleEnable);
    }

    #endregion
}
