/// <summary>
/// An item and the count granted of it, as listed by the reward popup.
/// </summary>
public class RewardItemData
{
	public ItemData itemData;
	public int count;

	public RewardItemData(ItemData itemData, int count)
	{
		this.itemData = itemData;
		this.count = count;
	}
}
