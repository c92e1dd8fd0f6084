/*
 * Holds a group number paired with a count, both set through the constructor.
 */
using UnityEngine;

public class ChestCountData {
	public int group;
	public int count;

	public ChestCountData(int group, int count) {
		this.group = group;
		this.count = count;
	}
}
