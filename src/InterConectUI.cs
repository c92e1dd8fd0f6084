/*
 * Plays the closing animation on the Animator found at Start, if there is one, and then runs the
 * base close handling.
 */
using UnityEngine;

public class InterConectUI : ZalvanoUIBase
{
    private static readonly int HASH_ANIM_END = Animator.StringToHash("anim_ui_inter_conect_end");

    private Animator animator = null;

	public void Start()
	{
        this.animator = base.GetComponent<Animator>();
	}

	public override void OnClickCloseBtn()
	{
		if (this.animator) this.animator.Play(HASH_ANIM_END);
		base.OnClickCloseBtn();
	}
}
