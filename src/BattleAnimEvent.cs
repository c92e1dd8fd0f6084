/// <summary>
/// Animation events of the battle: sent with BattleCharAnimEvent by the hero and with
/// BattleMobAnimEvent by mobs and partners.
/// </summary>
public enum BattleAnimEvent
{
    SkillMultiple,
    SkillCheckMobDie,
    SkillEnd,
    MobShow,
    MobHit,
    MobDodge,
    MobDie,
    MobDead,
    PartnerAtkMultiple,
    PartnerAtkEnd,
}
