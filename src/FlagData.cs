/// <summary>
/// Holds one flag row: id, icon name, visibility and sort order.
/// </summary>
public class FlagData 
{
	public string id;
	public string icon;
	public bool visible;
	public int order;
}
