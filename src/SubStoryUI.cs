using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

/// <summary>
/// All behaviour comes from ZalvanoUIBase. This type adds nothing.
/// </summary>
public class SubStoryUI : ZalvanoUIBase {
}
