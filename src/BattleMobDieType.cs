/// <summary>
/// What killed a mob. A kill by a skill button is that button's index (0 and up), so a skill kill
/// is any value >= Killed; every other cause is negative.
/// </summary>
public enum BattleMobDieType
{
    Flee = -5,
    FairyKill = -4,
    PartnerKill = -3,
    SkillEffect = -2,
    Normal = -1,
    Killed = 0,
}
