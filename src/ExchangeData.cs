/*
 * Holds one exchange row: its tab, the entry item with count and limit, and three more
 * type/item/count triples.
 */
using Senia.Define;

public class ExchangeData
{
	// 번호
	public int id;
	public string tab;
	public ExchangeType type;
	public int itemid;
	public int count;
	public int limit;
	public ExchangeType type1;
	public int itemid1;
	public int count1;
	public ExchangeType type2;
	public int itemid2;
	public int count2;
	public ExchangeType type3;
	public int itemid3;
	public int count3;
}
