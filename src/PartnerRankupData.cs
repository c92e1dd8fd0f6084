/*
 * Plain per-rank record holding a card_star value and an atk_star value for each of five star
 * levels.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class PartnerRankupData {
	public int rank;
	public int card_star1;
	public int card_star2;
	public int card_star3;
	public int card_star4;
	public int card_star5;
	public int atk_star1;
	public int atk_star2;
	public int atk_star3;
	public int atk_star4;
	public int atk_star5;
}
