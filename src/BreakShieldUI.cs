/*
 * Shows a shield bar and a countdown bar for a boss skill. Setup must store the spell time before
 * ActiveUI starts the countdown. OnUpdateShieldValue sets the front bar at once, and a background
 * bar trails it down. DisableUI resets the bars and sends CloseBossSkillEffectUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class BreakShieldUI : ZalvanoUIBase
{
    public GameObject activeObj;
    public Slider slider_shield;
    public Slider slider_shieldBg;
    public Slider slider_time;
    public Text timeText;
    public CanvasGroup canvasGroup;

    private float spellTime;

    private int currentShieldCount;

    // 盾牌扣血變化速度，越低越快
    private float fillSpeed = 0.3f;

    public float FadeInTime = 0.8f;
    MovementEffects.CoroutineHandle coroutineStartCountdown;

    private void Start()
    {

    }

    public void Setup(float p_spellTime)
    {
        spellTime = p_spellTime;
    }

    public void ActiveUI(int p_currentShieldCount)
    {
        activeObj.SetActive(true);
        currentShieldCount = p_currentShieldCount;
        // Fades the group in over FadeInTime seconds; DisableUI sets alpha back to 0 at once.
        LeanTween.alphaCanvas(canvasGroup, 1, FadeInTime);
        KillCountDown();
        coroutineStartCountdown = Timing.RunCoroutine(StartCountdown());
    }

    public void DisableUI()
    {
        if (!activeObj.activeSelf)
            return;
        canvasGroup.alpha = 0;
        activeObj.SetActive(false);
        KillCountDown();
        LeanTween.cancel(slider_shieldBg.gameObject);
        // All three bars go back to full, so the next ActiveUI starts its countdown from 1.
        slider_shield.value = 1;
        slider_shieldBg.value = 1;
        slider_time.value = 1;
        EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
    }

    public void OnUpdateShieldValue(int targetCount)
    {
        if (!activeObj.activeSelf)
            return;

        // The ratio is taken against the count given to ActiveUI, e.g. 30 left of 120 gives 0.25.
        var toValue = (float)targetCount / currentShieldCount;
        slider_shield.value = toValue;        

        // A rise snaps the background bar to the new value; a drop tweens it from its current
        // value, e.g. from 1 to 0.25 over 0.3 s, first cancelling any earlier tween.
        if(toValue >= slider_shieldBg.value)
        {
            slider_shieldBg.value = toValue;
        }
        else
        {
            LeanTween.cancel(slider_shieldBg.gameObject);
            LeanTween.value(slider_shieldBg.gameObject, OnTweenShieldSlider, slider_shieldBg.value, toValue, fillSpeed);
        }
    }

    private void OnTweenShieldSlider(float value)
    {
        slider_shieldBg.value = value;
    }

    IEnumerator<float> StartCountdown()
    {
        var time = spellTime;
        LeanTween.cancel(slider_time.gameObject);
        // The bar tweens from its current value to 0 over the full spellTime.
        LeanTween.value(slider_time.gameObject, OnTweenTimeSlider, slider_time.value, 0, time);
        yield return Timing.WaitForSeconds(time);
    }

    private void OnTweenTimeSlider(float value)
    {
        slider_time.value = value;
        // The bar value scales back to seconds, e.g. spellTime 10 at value 0.45 shows "4.5".
        var time = spellTime * value;
        string time_s = time.ToString("F1");
        timeText.text = time_s;
    }

    private void KillCountDown()
    {
        LeanTween.cancel(slider_time.gameObject);
        Timing.KillCoroutines(coroutineStartCountdown);
    }

    public override void OnClickCloseBtn()
    {
        KillCountDown();
        EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
        base.OnClickCloseBtn();
    }
}
