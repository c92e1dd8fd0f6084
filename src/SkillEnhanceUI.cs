/*
 * Shows the current character's level, attack, HP and the SP still needed for the next level, and
 * spends SP to level the character up. Start caches the character table, which GetNeedSp and
 * UpdateCharacterInfo both read, and subscribes to the SP update event. A successful level-up
 * raises that event itself, so this screen redraws through the same handler as any other listener.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character screen ("UI/ui_skill_enhance"): levels the current character up with SP, the
/// character table's lvupsp of its level less the Exp it holds, and opens the skill and rune
/// screen.
/// </summary>
public class SkillEnhanceUI : ZalvanoUIBase
{
	public const string PATH_SKILL_INFO = "UI/ui_skill_info_v2";
	private const string SOUNDFX_CHARACTER_LV_UP = "lvup_general";

	public Text textLevel;
	public Text textAtk;
	public Text textHp;
	public Text textNeedSp;
	public Button buttonLevelup;

	private CharacterTable characterTable;

	private void Start()
	{
		// Must run before UpdateCharacterInfo, which reads characterTable through GetNeedSp.
		characterTable = TableManager.instance.GetLoadedTable<CharacterTable>("character");
		// Registered here and removed in OnDestroy, so the handler lives exactly as long as this
		// screen object.
		EventManager.instance.RegisterEvent(EventManager.EventID.MenuUiUpdateSp, OnUpdateSp);
		UpdateCharacterInfo();
		TutorialManager.instance.TargetUIloadingComplete = true;
	}

	protected override void OnDestroy()
	{
		EventManager.instance.UnRegisterEvent(EventManager.EventID.MenuUiUpdateSp, OnUpdateSp);
		base.OnDestroy();
	}

	/// <summary>
	/// SP the next level still needs, or -1 when the level has no next one (lvupsp 0).
	/// </summary>
	public int GetNeedSp()
	{
		SeniaCharacterData seniaCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
		CharacterData characterData = characterTable.GetCharacterData(SeniaPlayerData.instance.CurrentCharacterID, seniaCharacterData.Level);
		// Example: lvupsp 120 with Exp 30 gives 90. A lvupsp of 0 marks the top level, which is
		// why -1 is kept for that case.
		return characterData.lvupsp == 0 ? -1 : characterData.lvupsp - seniaCharacterData.Exp;
	}

	private void UpdateCharacterInfo()
	{
		SeniaCharacterData seniaCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
		CharacterData characterData = characterTable.GetCharacterData(SeniaPlayerData.instance.CurrentCharacterID, seniaCharacterData.Level);
		int needSp = GetNeedSp();
		textLevel.text = "Lv." + seniaCharacterData.Level;
		textAtk.text = characterData.atk.ToString();
		textHp.text = characterData.hp.ToString();
		textNeedSp.text = needSp == -1 ? "Max" : needSp.ToString();
		// Enabled only below the top level and when SP covers the need; for example, SP 100
		// against a need of 90 enables it.
		buttonLevelup.interactable = needSp != -1 && SeniaPlayerData.instance.SP >= needSp;
	}

	private void OnUpdateSp(params object[] args)
	{
		UpdateCharacterInfo();
	}

	public void OnClickLevelupBtn()
	{
		SeniaCharacterData seniaCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
		int needSp = GetNeedSp();
		// Repeats the button's rule, so a click cannot spend SP at the top level or without enough
		// SP.
		if (needSp == -1 || SeniaPlayerData.instance.SP < needSp)
		{
			Debug.Log("OnClickLevelupBtn: SP不足或已滿級, needSp=" + needSp);
			return;
		}
		// SP, Exp and the events change only when LevelUpCharacter returns true.
		if (characterTable.LevelUpCharacter(SeniaPlayerData.instance.CurrentCharacterID, seniaCharacterData.Level))
		{
			SoundManager.instance.PlaySound(SOUNDFX_CHARACTER_LV_UP);
			SeniaPlayerData.instance.SP -= needSp;
			// Exp is cleared because needSp already subtracted it: the player paid lvupsp less
			// Exp, so the held Exp is used up.
			seniaCharacterData.Exp = 0;
			EventManager.instance.SendEvent(EventManager.EventID.CharacterLevelup, seniaCharacterData.Level);
			// Re-checks skills after the level-up, opening any skill or rune whose unlocklv the
			// character's level now meets.
			TableManager.instance.GetLoadedTable<SkillTable>("skill").UpdateSkillUnlock();
			// This event also reaches OnUpdateSp here, which redraws the level, stats, need and
			// button.
			EventManager.instance.SendEvent(EventManager.EventID.MenuUiUpdateSp);
			TipManager.instance.CheckCharacterLvTip();
		}
	}

	public void OnClickSkillBtn()
	{
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		// Setup runs in the callback once the skill screen has been opened.
		UIManager.instance.OpenUI<SkillInfoUIv2>(PATH_SKILL_INFO, ui =>
		{
			ui.Setup();
		}, UIManager.TransferEffect.FADE, false);
	}

	public override void OnClickCloseBtn()
	{
		SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
		base.OnClickCloseBtn();
	}
}
