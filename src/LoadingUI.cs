using UnityEngine;

/// <summary>
/// The loading screen shown during a scene change ("UI/ui_loading"). The ending variant shows its
/// own picture until CloseEdLoading.
/// </summary>
public class LoadingUI : ZalvanoUIBase
{
    public GameObject objEdLoading;

    public void ED_Setup()
    {
        objEdLoading.SetActive(true);
    }

    public void CloseEdLoading()
    {
        objEdLoading.SetActive(false);
    }
}
