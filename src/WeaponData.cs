using System.Collections.Generic;

using UnityEngine;

/// <summary> 무기 데이터 </summary>
public class WeaponData
{
    /// <summary> 무기의 id </summary>
    public int id;

    /// <summary>
    /// The display name is the only field here without a summary and is taken as text from the
    /// table.
    /// </summary>
    public string name;

    /// <summary> 레벨제한 </summary>
    public int limitLv;

    /// <summary> 최대 초월 횟수 </summary>
    public int maxlevel;

    /// <summary> 등급 </summary>
    public int star;

    /// <summary> 무기카테고리 </summary>
    public WeaponCategory category;

    /// <summary> 속성 </summary>
    public SeniaElement element;

    /// <summary> 공격력 배율 </summary>
    public float atkMod;

    /// <summary> 심플스킬 배율 </summary>
    public float spMod;

    /// <summary> 스킬 1 이름 </summary>
    public string skill1name;

    /// <summary> 스킬 1 설명 </summary>
    public string skill1des;

    /// <summary> 스킬 1 아이콘 </summary>
    public string skill1icon;

    /// <summary> 스킬 1 종류 </summary>
    public WeaponSkillType skill1type;

    /// <summary> 스킬 1 값 </summary>
    public float skill1value;

    ///<summary> 스킬 2 이름 </summary>
    public string skill2name;

    /// <summary> 스킬 2 설명 </summary>
    public string skill2des;

    /// <summary> 스킬 2 아이콘 </summary>
    public string skill2icon;

    /// <summary> 스킬 2 종류 </summary>
    public WeaponSkillType skill2type;

    /// <summary> 스킬 2 값 </summary>
    public float skill2value;

    /// <summary> 무기 아이콘 </summary>
    public string icon;

    /// <summary> 초월 필요한 무기 id </summary>
    public int limitWeaponId;

    /// <summary> 초월 위해 필요한 재료 아이템 id </summary>
    public int limitItemId1;

    /// <summary> 초월 위해 필요한 재료 아이템 개수 </summary>
    public int count1;

    /// <summary> 초월 위해 필요한 재료 아이템 id </summary>
    public int limitItemId2;
    /// <summary> 초월 위해 필요한 재료 아이템 개수 </summary>
    public int count2;

    /// <summary> 초월 위해 필요한 재료 아이템 id </summary>
    public int limitItemId3;
    /// <summary> 초월 위해 필요한 재료 아이템 개수 </summary>
    public int count3;

    /// <summary> 초월해야만 얻을수 있는 무기의 경우 필요한 드랍그룹</summary>
    public List<int> undoDropGroupId;

    /// <summary>
    /// Flat attack bonus added to the weapon alongside its attack multiplier.
    /// </summary>
    public int bonusAtk;
}
