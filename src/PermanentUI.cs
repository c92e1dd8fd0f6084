/*
 * Keeps a persistent violet counter on screen. One event adds a delta to the displayed number with
 * a short pop animation, and another opens or closes the counter group, optionally closing it
 * again after three seconds. Handlers are registered in Start and removed from OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PermanentUI : MonoBehaviour
{
    public Animator groupViolet;
    public Text textViolet;
    /// <summary>
    /// These hashes are built from layer-qualified names, which is the form compared against the
    /// current state in OnUpdateVioletAmountWindow.
    /// </summary>
    readonly int HASH_GROUP_VIOLET_OPEN = Animator.StringToHash("Base Layer.anim_ui_menu_group_violet_open");
    readonly int HASH_GROUP_VIOLET_CLOSE = Animator.StringToHash("Base Layer.anim_ui_menu_group_violet_close");

    void Start()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateVioletAmountWindow, OnUpdateVioletAmountWindow);
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateVioletAmount, OnUpdateVioletAmount);
    }

    void Destroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateVioletAmountWindow, OnUpdateVioletAmountWindow);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateVioletAmount, OnUpdateVioletAmount);
    }

    void OnDestroy()
    {
        Destroy();
    }

    void OnUpdateVioletAmount(params object[] args)
    {
        // args[0] must be a boxed long. The delta is added to the number currently shown, so
        // textViolet must hold a plain integer.
        long totalVioleta = (long)args[0];
        long currentUICounter = long.Parse(textViolet.text);
        currentUICounter += totalVioleta;
        textViolet.text = currentUICounter.ToString();

        // Resetting the scale and cancelling the running tween stops rapid events from compounding
        // the pop. The tween grows to 1.2 over 0.16 s and ping-pongs back once.
        textViolet.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        LeanTween.cancel(textViolet.gameObject);
        LeanTween.scale(textViolet.rectTransform, new Vector3(1.2f, 1.2f, 1.2f), 0.16f).setLoopPingPong(1);
    }

    void OnUpdateVioletAmountWindow(params object[] args)
    {
        bool animOpen = (bool)args[0];
        if (animOpen)
        {
            // Opening first syncs the text with the saved total.
            textViolet.text = SeniaPlayerData.instance.Violet.ToString();
            groupViolet.Play(HASH_GROUP_VIOLET_OPEN, 0, 0f);

            // An optional second argument requests AutoClose, which Invoke calls by method name
            // after 3 s.
            if (args.Length > 1)
            {
                bool autoClose = (bool)args[1];
                if (autoClose)
                    Invoke("AutoClose", 3f);
            }
        }
        else
        {
            // Does not restart the close animation if it is already playing.
            if (groupViolet.GetCurrentAnimatorStateInfo(0).nameHash != HASH_GROUP_VIOLET_CLOSE)
                groupViolet.Play(HASH_GROUP_VIOLET_CLOSE, 0, 0f);
        }
    }

    private void AutoClose()
    {
        textViolet.text = SeniaPlayerData.instance.Violet.ToString();
        groupViolet.Play(HASH_GROUP_VIOLET_CLOSE, 0, 0f);
        textViolet.rectTransform.localScale = new Vector3(1f, 1f, 1f);
    }
}
