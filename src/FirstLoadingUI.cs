using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen of the first boot ("UI/ui_firstloading"), with the bar the boot fills.
/// </summary>
public class FirstLoadingUI : ZalvanoUIBase
{
    public Slider sliderLoading;
    public Text textLoading;

    public void UpdateLoadingValue(float value)
    {
        Debug.Log("FirstLoadingUI: UpdateLoadingValue=" + value);
        sliderLoading.value = value;
        textLoading.text = string.Format("{0}%", (int)(value * 100));
    }
}
