/*
 * Holds one row of the character table: stats for a given character ID at one level, filled by
 * CharacterTable.Setup.
 */
using Senia.Define;

public class CharacterData
{
    public int id;
    public CharacterID characterID;
    public string name;
    public int level;
    public int atk;
    public int matk;
    public int cri;
    public int crid;
    public float aspd;
    public int CastSpd;
    public int mpreg;
    public int mp;
    public int hp;
    public int lvupsp;
}
