/*
 * Plain data for one shop entry; sp, violet and the item, partner and weapon fields use anti-cheat
 * obscured types.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class ShopData
{
    public string id;

    public int order;
    public bool visable;

    public string banner;

    public ProductType productType;

    public ObscuredInt sp;
    public ObscuredInt violet;

    public ObscuredString item_0;
    public ObscuredString partner_0;
    public ObscuredString weapon_0;
}
