/// <summary>
/// One violet pack: the store product id, its name and description, the violet it gives, its
/// banner tag and whether buying it also removes ads.
/// </summary>
public class ShopVioletData
{
	public string id;
	public string name;
	public string description;
	public int violet;
	public ShopVioletDataTag tag;
	public bool skipAds;
}
