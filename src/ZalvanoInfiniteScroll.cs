using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Window with a vertical list that builds a few rows from itemPrototype and reuses them while the
/// content scrolls; onUpdateItem fills a row for its data index.
/// </summary>
public class ZalvanoInfiniteScroll : ZalvanoUIBase
{
	[System.Serializable]
	public class OnItemChangedEvent : UnityEvent<int, GameObject> {}

	public RectTransform itemPrototype;
	public int instantiateItemCount = 9;
	public float itemScale = 150f;
	public OnItemChangedEvent onUpdateItem = new OnItemChangedEvent();

	private LinkedList<RectTransform> itemList = new LinkedList<RectTransform>();
	private ScrollRect scrollRect;
	private int currentItemNo;

	public void Setup()
	{
		scrollRect = GetComponentInChildren<ScrollRect>();
		itemPrototype.gameObject.SetActive(false);
		for (int i = 0; i < instantiateItemCount; i++)
		{
			RectTransform item = Instantiate(itemPrototype);
			item.SetParent(scrollRect.content, false);
			item.name = itemPrototype.name + i;
			item.anchoredPosition = new Vector2(0, -itemScale * i);
			item.gameObject.SetActive(true);
			itemList.AddLast(item);
		}
		foreach (IInfiniteScrollSetup controller in GetComponents<IInfiniteScrollSetup>())
		{
			controller.OnPostSetupItems();
		}
		int index = 0;
		foreach (RectTransform item in itemList)
		{
			onUpdateItem.Invoke(index++, item.gameObject);
		}
	}

	/// <summary>
	/// A row scrolled out at the top moves below the last one and shows the next index; scrolling
	/// back moves the last row above the first.
	/// </summary>
	void Update()
	{
		if (itemList.Count == 0)
		{
			return;
		}
		float y = scrollRect.content.anchoredPosition.y;
		while (y > itemScale * (currentItemNo + 1))
		{
			RectTransform item = itemList.First.Value;
			itemList.RemoveFirst();
			itemList.AddLast(item);
			item.anchoredPosition = new Vector2(0, -itemScale * (currentItemNo + instantiateItemCount));
			onUpdateItem.Invoke(currentItemNo + instantiateItemCount, item.gameObject);
			currentItemNo++;
		}
		while (currentItemNo > 0 && y < itemScale * currentItemNo)
		{
			RectTransform item = itemList.Last.Value;
			itemList.RemoveLast();
			itemList.AddFirst(item);
			currentItemNo--;
			item.anchoredPosition = new Vector2(0, -itemScale * currentItemNo);
			onUpdateItem.Invoke(currentItemNo, item.gameObject);
		}
	}
}
