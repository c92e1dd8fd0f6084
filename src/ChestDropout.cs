/*
 * Chest pickup that reuses the coin flight but ends with a sound, an event that re-enables the ads
 * button, and hiding its parent object.
 */
using UnityEngine;

public class ChestDropout : CoinDropout
{
    public override void Setup(long getSP, GameObjectPoolData goData)
    {
        // Base Setup is not called, so this Setup leaves sp and the pool entry unset.
        base.GetComponentInChildren<Animator>().enabled = true;
    }

    protected override void DestroyGameObject()
    {
        SoundManager.instance.PlaySound(SOUNDFX_GET_SP);
        EventManager.instance.SendEvent(EventManager.EventID.MenuUiEnableAdsBtn);
        transform.parent.gameObject.SetActive(false);
    }
}
