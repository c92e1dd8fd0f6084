/*
 * Drives a pair of red and green badge objects on a menu element from tip events. Awake hides both
 * badges and parses the inspector string EventID into an EventManager.EventID. When isAuto is set,
 * Start subscribes OnSetTipCb to that event and OnDestroy removes it. OpenTip lets other code set
 * the badges directly.
 */
using System;
using UnityEngine;

public class MenuUITip : MonoBehaviour
{
    private EventManager.EventID eventID;

	public string EventID;
	public TipManager.TipLocation tipLocation;
	public bool isAuto = true;

	public GameObject tip_green;
	public GameObject tip_red;

    private void Awake()
    {
        tip_green.SetActive(false);
        tip_red.SetActive(false);
        // Enum.Parse throws if the inspector string does not match an EventManager.EventID name,
        // so the name must be spelled exactly.
        eventID = (EventManager.EventID)Enum.Parse(typeof(EventManager.EventID), EventID);
    }

	private void Start ()
	{
		Debug.Log("!! MenuUITip Start ==================");
		
		if (isAuto)
		{
	        EventManager.instance.RegisterEvent(eventID, OnSetTipCb);
        }
    }

    private void OnDestroy()
    {
		if (isAuto)
		{
	        EventManager.instance.UnRegisterEvent(eventID, OnSetTipCb);
		}
    }

    /// <summary>
    /// The args follow the order TipManager sends: [0] location, [1] TipType, [2] active flag.
    /// Events for any other location are ignored. Red takes priority: green cannot turn on while
    /// red is showing, and turning red on hides green. Turning red off does not bring green back,
    /// so the sender has to re-send green afterwards.
    /// </summary>
    private void OnSetTipCb(params object[] args)
    {
        TipManager.TipLocation tipLocationTmp = (TipManager.TipLocation)args[0];
        if (tipLocationTmp != tipLocation)
		{
		    return;
		}

        bool active = (bool)args[2];
        switch ((TipManager.TipType)args[1])
		{
	        case TipManager.TipType.green:
	            if (!tip_red.activeSelf)
				{
	                tip_green.SetActive(active);
	            }
		        break;
	        
			case TipManager.TipType.red:
	            tip_red.SetActive(active);
		        if (active)
				{
		            tip_green.SetActive(false);
		        }
	            break;

 	        // TipType.none hides both badges whatever the active flag says.
 	        default:
		        tip_red.SetActive(false);
		        tip_green.SetActive(false);
	            break;
        }
    }
	
	/// <summary>
	/// Shows only the badge of the requested type and hides the other, with none hiding both. It
	/// does not check tipLocation or isAuto.
	/// </summary>
	public void OpenTip(TipManager.TipType type)
	{
        switch (type)
		{
	        case TipManager.TipType.green:
				tip_green.SetActive(true);
				tip_red.SetActive(false);
	            break;
	        
			case TipManager.TipType.red:
	            tip_red.SetActive(true);
				tip_green.SetActive(false);
	            break;

 	        default:
		        tip_red.SetActive(false);
		        tip_green.SetActive(false);
	            break;
        }
	}

    /// <summary>
    /// Walks the whole hierarchy under parent depth-first and logs each parent and child name pair.
    /// </summary>
    private void OnShowChild(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Debug.Log("!!父对象的名字是" + parent.name + "----子对象的名字是" + parent.GetChild(i).name);

			OnShowChild(parent.GetChild(i));
		}
	}
}
