/*
 * Turns three camera focus events into animator triggers on the battle canvas: none, in and out.
 * Handlers are registered in Start and removed in OnDisable, and the event arguments are ignored.
 * A trigger stays set until the animator uses it in a transition, so two events sent close
 * together can leave both set at once.
 */
using UnityEngine;

public class CameraFocusEventReceiver : MonoBehaviour
{
    private static readonly int HASH_FOCUS_NONE = Animator.StringToHash("focus_none");
    private static readonly int HASH_FOCUS_IN = Animator.StringToHash("focus_in");
    private static readonly int HASH_FOCUS_OUT = Animator.StringToHash("focus_out");

    public Animator animatorBattleCanvas;

    private void Start()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleCameraFocusNone, OnBattleCameraFocusNone);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleCameraFocusIn, OnBattleCameraFocusIn);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleCameraFocusOut, OnBattleCameraFocusOut);
    }

    private void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCameraFocusNone, OnBattleCameraFocusNone);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCameraFocusIn, OnBattleCameraFocusIn);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleCameraFocusOut, OnBattleCameraFocusOut);
    }

    /// <summary>
    /// Each handler sets exactly one trigger, and the canvas animator's own transitions decide what
    /// is shown.
    /// </summary>
    private void OnBattleCameraFocusNone(params object[] args)
    {
        animatorBattleCanvas.SetTrigger(HASH_FOCUS_NONE);
    }

    private void OnBattleCameraFocusIn(params object[] args)
    {
        animatorBattleCanvas.SetTrigger(HASH_FOCUS_IN);
    }

    private void OnBattleCameraFocusOut(params object[] args)
    {
        animatorBattleCanvas.SetTrigger(HASH_FOCUS_OUT);
    }
}
