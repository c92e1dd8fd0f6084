/*
 * Shows a skill cut-in that closes itself, either when the animation calls OnAnimCutinFinish or
 * 2.1 seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class SeniaSkillCutinUI : ZalvanoUIBase
{
    // Use this for initialization
	void Start ()
    {
        // The first sibling is drawn before the others under the same parent, which places the
        // cut-in behind them.
        transform.SetAsFirstSibling();
        Timing.RunCoroutine(StartAutoCloseUI());
	}

	IEnumerator<float> StartAutoCloseUI()
    {
        yield return Timing.WaitForSeconds(2.1f);

		UIManager.instance.CloseUI(gameObject);
    }

	public void OnAnimCutinFinish()
	{
		UIManager.instance.CloseUI(gameObject);
	}
}
