/*
 * A UI Text that fills itself from LocalizationManager using localizationID and fetches the string
 * again whenever UpdateLocalizationText fires.
 */
using UnityEngine;
using UnityEngine.UI;




public class LocalizationText : Text
{

    public string localizationID = null;
    public bool formatText = true;






    protected override void Awake()
    {
        // If the table has not loaded yet, GetString returns the raw id until the next language
        // event.
        OnUpdateLocalizationText();
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateLocalizationText, OnUpdateLocalizationText);

        base.Awake();
    }

    protected override void OnDestroy()
    {
        // Unregistering stops the event from calling into a destroyed component.
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateLocalizationText, OnUpdateLocalizationText);

        base.OnDestroy();
    }

    private void OnUpdateLocalizationText(params object[] args)
    {
        if (!string.IsNullOrEmpty(localizationID))
        {
            text = LocalizationManager.instance.GetString(localizationID, formatText);
        }
        else
        {
            Debug.LogError("找不到多國語系字串, localizationID需要設定id: " + this.gameObject);
        }
    }
}
