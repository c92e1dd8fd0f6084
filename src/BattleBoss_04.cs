/*
 * Boss whose health is set to FixedHP after the base setup, and which loses exactly FixedInjure
 * per hit whatever damage comes in.
 */
using UnityEngine;


public class BattleBoss_04 : BattleMobData
{
	public int FixedHP = 10;
    public int FixedInjure = 1;
    

	//-------------------------------
	// Custom function
	//-------------------------------

	public override void Setup(MobData mobData, MobStatsData mobStatsData)
	{
		base.Setup(mobData, mobStatsData);

		hp = FixedHP;
		currentHp = FixedHP;
	}



    public override int CalculateDamage(int damage)
    {

        // With the defaults of 10 and 1, ten hits bring it to zero.
        currentHp -= FixedInjure;

        return FixedInjure; //데미지 다시반환

    }
}
