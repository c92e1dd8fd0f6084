/*
 * Plain data for one quest: a target and count, an SP reward, three item-and-count reward pairs,
 * and a currentCount field.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class QuestData
{
    public int questid;
    public int questGroup;
    public string des;
    public QuestCategory category;
    public int target;
    public int count;
    public int SP;
    public int Item1;
    public int count1;
    public int Item2;
    public int count2;
    public int Item3;
    public int count3;

    public int currentCount;
}
