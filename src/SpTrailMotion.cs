/*
 * Flies an object toward a target in a UI plane. Each frame it turns about z toward the target,
 * moves forward along its local y axis and checks the distance. Its turn rate grows over time, so
 * the path curves wide at first and tightens later. Reaching the target or running out of flying
 * time sends BattleGetExp.
 */
using UnityEngine;

public class SpTrailMotion : MonoBehaviour
{
	public Vector2 turnRateAcceleration = new Vector2(40.0f, 70.0f);
	public Transform targetPosition;
	public float turnRate;
	public float laserSpeed = 20.0f;
	public float targetRange = 50.0f;
	public Vector2 randomRotationRange = Vector2.zero;

	static private Vector3 _UI_FORWARD = new Vector3(0f, 1f, 0f);
	static private Vector3 _UI_UP = new Vector3(0f, 0f, -1f);

	float maxFlyingTime = 3f;
	float turnAccelRate;
	bool isArriveTarget;

	void Start()
	{
		transform.forward = _UI_FORWARD;
		transform.up = _UI_UP;
		// randomRotationRange gives a random starting tilt about z in degrees; the default zero
		// range starts it straight.
		transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(randomRotationRange.x, randomRotationRange.y));

		// Picked once per object from the range, e.g. between 40 and 70 added to turnRate every
		// second.
		turnAccelRate = Random.Range(turnRateAcceleration.x, turnRateAcceleration.y);
	}

	//ref: http://blog.theknightsofunity.com/fixed-rotate-towards-method-unity3d/
	void Update ()
	{
		if(isArriveTarget)
			return;

		Vector3 lookPos = targetPosition.localPosition - transform.localPosition;
		Quaternion rotation = Quaternion.LookRotation(lookPos, _UI_UP);

        float targetRotZ, nowRotZ;
        targetRotZ = rotation.eulerAngles.z;
        nowRotZ = transform.localEulerAngles.z;
		
        // LerpAngle clamps its fraction to 0..1. Once turnRate × deltaTime reaches 1 (e.g.
        // turnRate 60 at 60 fps), the object snaps to face the target each frame.
        float newRotZ = Mathf.LerpAngle(nowRotZ, targetRotZ, turnRate * Time.deltaTime);
		Quaternion newRotation = Quaternion.Euler(0f, 0f, newRotZ);

		turnRate += turnAccelRate * Time.deltaTime;

		transform.localRotation = newRotation;
		transform.Translate(new Vector3(0f, laserSpeed * Time.deltaTime, 0f));
		// The 3 second cap ends the flight even when the target is never reached, destroying the
		// object after sending the event.
		maxFlyingTime -= Time.deltaTime;
		
		if(maxFlyingTime <= 0f)
		{
			isArriveTarget = true;
			EventManager.instance.SendEvent(EventManager.EventID.BattleGetExp);
			Destroy(gameObject);
			Debug.LogError("SpTrailMotion: maxFlyingTime");
		}
		else
		{
			isArriveTarget = IsArriveTarget();
		}
	}

	bool IsArriveTarget()
	{
		// The Vector2 conversion drops z, so only the x/y distance counts against targetRange.
		// Arrival stops further updates but does not destroy the object here.
		if(Vector2.Distance(transform.localPosition, targetPosition.localPosition) <= targetRange)
		{
			EventManager.instance.SendEvent(EventManager.EventID.BattleGetExp);
			return true;
		}

		return false;
	}
}
