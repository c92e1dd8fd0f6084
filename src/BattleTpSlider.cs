/*
 * Shows the player's TP on a slider, tweening to each new count and changing its maximum and
 * layout when an UpdateMaxTp event arrives.
 */
using UnityEngine.UI;
using UnityEngine;
using MovementEffects;

public class BattleTpSlider : MonoBehaviour {
    public Slider sliderTp;
    public GameObject image_0;
    public GameObject image_1;
    /// <summary>
    /// Tweens are keyed on this object so LeanTween.cancel can stop them.
    /// </summary>
    private GameObject currentSilder;

    private void Awake() {
        this.sliderTp.maxValue = CharacterControllerBase.DEFAULT_MAX_TP;
        this.currentSilder = sliderTp.gameObject;
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateMaxTp, OnUpdateMaxTp);
    }

    private void OnDestroy() {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateMaxTp, OnUpdateMaxTp);
    }

	private void OnDisable() {
        // Stops a running tween when the slider is disabled.
        LeanTween.cancel(currentSilder);
    }

    public void SetTpCount(int count) {
        // Cancels the previous tween so the new 0.1s tween starts from the value currently shown.
        LeanTween.cancel(currentSilder);

        const float duration = 0.1f;
        LeanTween.value(currentSilder, OnTweenSlider, sliderTp.value, (float)count, duration);
    }

    private void OnTweenSlider(float value) {
        sliderTp.value = value;
    }

    private void OnUpdateMaxTp(params object[] args) {
        // args[0] must be a boxed int. At the default maximum, image_0 is centered and image_1 is
        // hidden; any other maximum moves image_0 71 units left and shows image_1.
        int maxTp = (int)args[0];
        this.sliderTp.maxValue = maxTp;

        if (maxTp == CharacterControllerBase.DEFAULT_MAX_TP) {
            image_0.transform.localPosition = Vector3.zero;
            image_1.SetActive(false);
        }
        else {
            image_0.transform.localPosition = new Vector3(-71, 0, 0);
            image_1.SetActive(true);
        }
    }
}
