/*
 * Applies the Animator's root motion to a UI object: the root position is divided by the parent's
 * local scale and written as local position. For example, root x 2 under a parent scaled 0.01
 * gives local x 200.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RootMotionScript : MonoBehaviour
{
	private Transform canvas;
	private Animator animator;

	void Awake()
	{
		canvas = transform.parent;
		animator = GetComponent<Animator>();
	}

	void OnAnimatorMove()
	{
		if (animator && canvas)
		{
			Vector3 pos = animator.rootPosition;
			Vector3 localPos = new Vector3(pos.x / canvas.localScale.x, pos.y / canvas.localScale.y, pos.z / canvas.localScale.z);
			transform.localPosition = localPos;
		}
	}
}
