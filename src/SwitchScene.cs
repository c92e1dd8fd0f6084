using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// 切換場景
/// </summary>
public class SwitchScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Timing.RunCoroutine(StartReloadl10nTable());
	}

	/// <summary>
	/// Tables are reloaded one after another, each finishing before the next starts. Table Setup
	/// methods such as AreaTable's localize their strings while loading, so a reload picks up the
	/// current language.
	/// </summary>
	private IEnumerator<float> StartReloadl10nTable() {
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<AreaTable>(AreaTable.TABLE_NAME)));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<ChapterTable>(ChapterTable.TABLE_NAME)));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<GodRealmTable>("godRealm")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<IndexDialogTable>("indexDialog")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<IndexSetTable>("indexSet")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<ItemTable>("item")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<MapTable>("map")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<MobTable>("mob")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<PartnerTable>("partner")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<RealmTable>("realm")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<SectionTable>("section")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<ShopVioletTable>("shop_violet")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<SkillTable>("skill")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<TutorialTable>("tutorial")));
		yield return Timing.WaitUntilDone(Timing.RunCoroutine(TableManager.instance.StartReloadTable<WeaponTable>("weapon")));

		// The scene changes only after every table has reloaded. A player who has not cleared the
		// prologue goes to Battle, everyone else to HomeTop.
		if (!SeniaPlayerData.instance.isClearPrologue) {
			SceneManager.instance.ChangeScene("Battle");
		}
		else {
			SceneManager.instance.ChangeScene("HomeTop");
		}
	}
}
