/// <summary>
/// One secret realm: its star and pick weight within the star, how long it stays (minutes), the
/// area it is fought in, the boss shown and three reward slots.
/// </summary>
public class RealmData
{
	public int id;
	public string realmName;
	public int star;
	public int starWeight;
	public double time;
	public int areaId;
	public string bossName;
	public string bossPrefab;
	public int sp;
	public DropgroupType[] types;
	public int[] ids;
}
