/// <summary>
/// Holds one chest table row: its group, rank, item, count, weight and flags.
/// </summary>
public class ChestData
{
    public int id;
    public int groupId;
    public int rank;
    public bool protect;
    public int itemId;
    public string prefab;
    public int count;
    public int weight;
    public bool showPreview;
}
