using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HappyNewYearUI : ZalvanoUIBase
{
    /// <summary>
    /// Obscured so the stored amount is masked in memory; not read in this class.
    /// </summary>
    ObscuredUInt happyNewYearViolet = 3000;

    // Use this for initialization
    void Start()
    {

    }
}
