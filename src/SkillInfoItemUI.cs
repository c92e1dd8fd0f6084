using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;

public class SkillInfoItemUI : MonoBehaviour {
	private const string L10N_UI_SKILL_INFO_UNLOCK_TEXT = "UI_SKILL_INFO_UNLOCK_TEXT";

	public Sprite[] spriteRuneImageMini = new Sprite[5];
	public Sprite[] spriteRuneImageNormal = new Sprite[5];
	public Sprite[] spriteRuneImageSelected = new Sprite[5];
	public Image imageRuneGroup;
	public Image imageRune;
	public Text textLocked;

	public GameObject itemDesGroup;
	public Text textSkillName;
	public Text textSkillDes;
	public Text textRuneDes;

	public SkillInfoUIRuneButton[] listBtnRune = new SkillInfoUIRuneButton[4];
	public Text[] listTextRuneName = new Text[4];

	private SeniaCharacterData seniaCharacterData;
	private SkillTable skillTable;
	private int currentBtnIndex = -1;
	private int currentSkillID;
	private int currentNoRuneID;

	/// <summary>
	/// skillIndex selects both the rune list slot and the set of skill rows. listSkillData must
	/// hold five rows.
	/// </summary>
	public void Setup(int skillIndex) {
		gameObject.SetActive(true);
		seniaCharacterData = SeniaPlayerData.instance.GetCurrentCharacterData();
		skillTable = TableManager.instance.GetLoadedTable<SkillTable>("skill");
		int skillID = seniaCharacterData.CurrentSkillRuneList[skillIndex];
		var listSkillData = skillTable.GetSkillDataList(SeniaPlayerData.instance.CurrentCharacterID, skillIndex);

		// A skill id of 0 means no skill is set for this slot. Every rune button is then shown
		// locked.
		if (skillID == 0) {
			//上鎖狀態	
			var skillData = skillTable.GetUnlockSkillData(SeniaPlayerData.instance.CurrentCharacterID, skillIndex);
			if (seniaCharacterData.Level < skillData.unlocklv) {
				itemDesGroup.SetActive(false);
				textLocked.gameObject.SetActive(true);
				textLocked.text = string.Format(LocalizationManager.instance.GetString(L10N_UI_SKILL_INFO_UNLOCK_TEXT), skillData.unlocklv);
			}
			// Row 0 is expected to have rune_type none. Rows 1 to 4 map to buttons and labels 0 to
			// 3, hence i - 1.
			for (int i = 0; i < 5; i++) {
				SkillData data = listSkillData[i];
				if (data.rune_type == RuneType.none) {
					continue;
				}
				// The rune_type value indexes the sprite arrays, so it must be below 5.
				int runeTypeValue = (int)data.rune_type;
				listBtnRune[i - 1].Setup(spriteRuneImageNormal[runeTypeValue], spriteRuneImageSelected[runeTypeValue]);
				listBtnRune[i - 1].SetLock(true);
				listTextRuneName[i - 1].text = string.Format(LocalizationManager.instance.GetString(L10N_UI_SKILL_INFO_UNLOCK_TEXT), data.unlocklv);
			}
		}
		else {
			//已設定技能符文
			SkillData skillData = skillTable.GetSkillData(skillID);
			currentSkillID = skillData.skillid;
			// slot is used directly as the button index of the selected rune.
			currentBtnIndex = skillData.slot;
			for (int i = 0; i < 5; i++) {
				SkillData data = listSkillData[i];
				if (data.rune_type == RuneType.none) {
					// The row with no rune is remembered so that deselecting a rune can fall back
					// to it.
					currentNoRuneID = data.id;
					continue;
				}
				SkillInfoUIRuneButton btnRune = listBtnRune[i - 1];
				int runeTypeValue = (int)data.rune_type;
				btnRune.Setup(i - 1, data.id, OnClickRuneBtn, spriteRuneImageNormal[runeTypeValue], spriteRuneImageSelected[runeTypeValue]);

				//上鎖狀態
				if (seniaCharacterData.Level < data.unlocklv) {
					btnRune.SetLock(true);
					listTextRuneName[i - 1].text = string.Format(LocalizationManager.instance.GetString(L10N_UI_SKILL_INFO_UNLOCK_TEXT), data.unlocklv);
				}
				else {
					listTextRuneName[i - 1].text = data.rune_name;
				}
			}
			textSkillName.text = skillData.skillname;
			textSkillDes.text = skillData.skill_des;

			SetupSkillInfo(skillID);
			// Only a skill with a rune has a button to highlight.
			if (skillData.rune_type != RuneType.none) {
				//設定選取的技能符文
				listBtnRune[currentBtnIndex].SetSelect(true);
			}
		}
	}

	/// <summary>
	/// An id of 0, or a skill without a rune, hides the rune icons by making them transparent.
	/// </summary>
	private void SetupSkillInfo(int id) {
		if (id == 0) {
			imageRuneGroup.color = Color.clear;
			imageRune.color = Color.clear;
			textRuneDes.text = null;
			return;
		}

		SkillData skillData = skillTable.GetSkillData(id);
		if (skillData.rune_type == RuneType.none) {
			imageRuneGroup.color = Color.clear;
			imageRune.color = Color.clear;
		}
		else {
			imageRune.sprite = spriteRuneImageMini[(int)skillData.rune_type];
			imageRuneGroup.color = Color.white;
			imageRune.color = Color.white;
		}
		textRuneDes.text = skillData.rune_des;
	}

	public void OnClickRuneBtn(int btnIndex, int id) {
		// Clicking the selected button again deselects it and stores the no-rune skill id instead.
		if (currentBtnIndex == btnIndex) {
			currentBtnIndex = -1;
			listBtnRune[btnIndex].SetSelect(false);
			//設定技能符文為無
			SetupSkillInfo(currentNoRuneID);
			seniaCharacterData.CurrentSkillRuneList[currentSkillID] = currentNoRuneID;
			ZalvanoAnalyticsManager.LogSetSkill(currentNoRuneID.ToString());
		}
		else {
			//點不同個符文按鈕
			currentBtnIndex = btnIndex;
			// All buttons are cleared before the new one is highlighted, so only one stays
			// selected.
			for (int i = 0; i < listBtnRune.Length; i++) {
				listBtnRune[i].SetSelect(false);
			}
			listBtnRune[btnIndex].SetSelect(true);
			//設定技能符文
			SetupSkillInfo(id);
			seniaCharacterData.CurrentSkillRuneList[currentSkillID] = id;
			ZalvanoAnalyticsManager.LogSetSkill(id.ToString());
		}
		// The event carries the skill data for whichever id was just stored.
		SkillData skillData = skillTable.GetSkillData(seniaCharacterData.CurrentSkillRuneList[currentSkillID]);
		EventManager.instance.SendEvent(EventManager.EventID.UpdateSkillRune, skillData);

		//新手教學
		TutorialManager.instance.SaveTutorial(TutorialManager.TUTORIAL_STATE.SKILL_RUNE);
	}
}
