/*
 * Empty scene behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class LoginScene : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
