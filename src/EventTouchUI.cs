/*
 * Touch prompt that starts hidden and appears when the enable event arrives. A tap hides it again
 * and sends a click event. Animation events can also toggle the prompt or play sounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventTouchUI : MonoBehaviour
{
    public GameObject imageTouch;
    public Button btn;

    void Start()
    {
        // Hidden before registering, so the prompt stays off until the first enable event.
        OnAnimDisableTouch();
        EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiEnableEventTouchUI, OnEnableEventTouch);
    }

    void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiEnableEventTouchUI, OnEnableEventTouch);
    }

    void OnEnableEventTouch(params object[] args)
    {
        OnAnimEnableTouch();
    }

    public void OnClickEventTouch()
    {
        OnAnimDisableTouch();
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiClickEventTouchUI);
    }

    public void OnAnimDisableTouch()
    {
        // The Button component is disabled as well as the image, so taps do nothing while the
        // prompt is hidden.
        btn.enabled = false;
        imageTouch.SetActive(false);
    }

    public void OnAnimEnableTouch()
    {
        btn.enabled = true;
        imageTouch.SetActive(true);
    }

    public void OnAnimPlaySound(string soundName)
    {
        SoundManager.instance.PlaySound(soundName);
    }
}
