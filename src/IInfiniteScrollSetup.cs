using UnityEngine;

/// <summary>
/// A component beside a ZalvanoInfiniteScroll that is told when the rows exist and fills each row
/// for its data index.
/// </summary>
public interface IInfiniteScrollSetup
{
	void OnPostSetupItems();
	void OnUpdateItem(int itemCount, GameObject obj);
}
