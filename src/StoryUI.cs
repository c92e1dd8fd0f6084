using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All behaviour comes from ZalvanoUIBase. This type adds nothing.
/// </summary>
public class StoryUI : ZalvanoUIBase {
}
