/*
 * Shows at most three stacked log messages, newest at the bottom, taking items from the object
 * pool for each LogUISetMessage event and animating the stack into place.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogUI : MonoBehaviour
{
    /// <summary>
    /// Local y for stack slots 0, 1 and 2; each older entry sits 45 units above the previous one.
    /// </summary>
    private int[] listPos = new int[]
    {
        0,
        45,
        90
    };

    private List<LogUIItem> listLogUiItem = new List<LogUIItem>();
    public GameObject imageLogBg_0;

    private const string KEY_LOG_ITEM_NAME = "image_log_bg";

    private void OnEnable()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.LogUISetMessage, new EventManager.EventCallBack(this.OnLogUISetMessage));
    }

    private void OnDisable()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.LogUISetMessage, new EventManager.EventCallBack(this.OnLogUISetMessage));
    }

    private void OnLogUISetMessage(params object[] args)
    {
        // Items that have already returned to the pool, for example after their 5 s fade, have
        // goData cleared and are dropped here.
        this.listLogUiItem.RemoveAll((LogUIItem x) => x.goData == null);
        GameObjectPoolData gameObjectPoolData = null;
        gameObjectPoolData = GameObjectPoolManager.instance.EnableGameObject(KEY_LOG_ITEM_NAME, imageLogBg_0);
        LogUIItem component = gameObjectPoolData.go.GetComponent<LogUIItem>();
        component.Setup(gameObjectPoolData, args);
        this.listLogUiItem.Insert(0, component);
        // When a fourth item arrives, the oldest starts its fade-out and leaves the list right
        // away, so the list never exceeds three.
        if (this.listLogUiItem.Count > 3)
        {
            this.listLogUiItem[3].DisableItem();
            this.listLogUiItem.RemoveAt(3);
        }
        int i = 0;
        int count = this.listLogUiItem.Count;
        while (i < count)
        {
            GameObject gameObject = this.listLogUiItem[i].gameObject;
            // Running tweens are cancelled so rapid messages restart movement from fixed positions
            // rather than stacking tweens.
            LeanTween.cancel(gameObject);
            if (i == 0)
            {
                // The newest item slides in from x = 720 to 0.
                gameObject.transform.localPosition = new Vector3(720f, 0f, 0f);
                LeanTween.moveLocalX(gameObject, 0f, 0.3f);
            }
            else
            {
                // Older items jump to their previous slot and rise one step; for example, index 2
                // moves from y 45 to 90.
                gameObject.transform.localPosition = new Vector3(0f, (float)listPos[i-1], 0f);
                LeanTween.moveLocalY(gameObject, (float)listPos[i], 0.3f);
            }
            i++;
        }
    }
}
