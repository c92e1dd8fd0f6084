/*
 * Holds one reward row's name label, count label and icon anchor.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingRewardUnit : MonoBehaviour {

    public Text textItemName;
    public Text textItemCount;
    public Transform itemPos;
}
