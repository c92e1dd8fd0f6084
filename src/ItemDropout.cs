/*
 * A coin drop for items: Setup only enables the child Animator, and pickup plays the SP sound and
 * hides the parent.
 */
using UnityEngine;

public class ItemDropout : CoinDropout
{
    public override void Setup(long getSP, GameObjectPoolData goData)
    {
        var animator = GetComponentInChildren<Animator>();
        animator.enabled = true;
    }

    protected override void DestroyGameObject()
    {
        SoundManager.instance.PlaySound(SOUNDFX_GET_SP);
        transform.parent.gameObject.SetActive(false);
    }
}
