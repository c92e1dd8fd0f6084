using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

public class SkillInfoUIv2 : ZalvanoUIBase {
	public SkillInfoItemUI[] listSkillInfoItemUI;

	private SeniaCharacterData seniaCharacterData;

	public void Setup() {
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);
		Timing.RunCoroutine(SetupSkillInfoItemUI());
	}

	/// <summary>
	/// Sets up one item per frame for four items, so listSkillInfoItemUI needs at least four
	/// entries. It stops if the UI is destroyed in between.
	/// </summary>
	private IEnumerator<float> SetupSkillInfoItemUI() {
		for (int i = 0; i < 4; i++) {
			if (SeniaUtility.IsNullOrDestroyed(this)) {
				yield break;
			}
			listSkillInfoItemUI[i].Setup(i);
			yield return Timing.WaitForOneFrame;
		}
		// The tutorial is told loading is complete only after all four items are set up.
		TutorialManager.instance.TargetUIloadingComplete = true;
	}

	public override void OnClickCloseBtn() {
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		TipManager.instance.CheckAllRuneTip(true);
		base.OnClickCloseBtn();
	}
}
