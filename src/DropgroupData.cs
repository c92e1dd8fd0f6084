/*
 * Holds one row of a drop group: item, count, how it is rolled and its weight or chance value.
 */
using Senia.Define;

public class DropgroupData
{
    public int id;
    public int dropGroupId;
    public DropgroupType type;
    public int itemId;
    public int count;
    public DropgroupCategory category;
    public int value;
}
