/*
 * Broadcasts EquipUiDragingStop when a drag ends, so EquipUI can ease its background back to
 * centre.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EquipUIDragHandle : MonoBehaviour, IEndDragHandler, IEventSystemHandler
{
    public void OnEndDrag(PointerEventData data)
    {
        EventManager.instance.SendEvent(EventManager.EventID.EquipUiDragingStop, new object[0]);
    }
}
