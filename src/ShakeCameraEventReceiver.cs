/*
 * Shakes the object it sits on, in local space, when BattleShakeCameraEvent arrives. The event's
 * ShakeCameraParam picks a Vector3 from SeniaDefineScriptableObject: x and y are the horizontal
 * and vertical amplitudes, and z is the duration in seconds. The rest position is captured in
 * Start and restored when the shake ends.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class ShakeCameraEventReceiver : MonoBehaviour
{
	Vector3 originalPos;
	/// <summary>
	/// Holds only the most recent shake coroutine, which is the one OnDestroy stops.
	/// </summary>
	CoroutineHandle coroutineHandle;

	void Start()
	{
		originalPos = transform.localPosition;
		EventManager.instance.RegisterEvent(EventManager.EventID.BattleShakeCameraEvent, OnShakeEvent);
	}

	void OnDestroy()
	{
		EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleShakeCameraEvent, OnShakeEvent);
		Timing.KillCoroutines(coroutineHandle);
	}

	void OnShakeEvent(params object[] args)
	{
		float shakeAmountX = 0f;
		float shakeAmountY = 0f;
		float shakeTime = 0f;

		switch((ShakeCameraParam) args[0])
		{
			case ShakeCameraParam.Low:
				shakeAmountX = SeniaDefineScriptableObject.instance.battleShakeCameraParamLow.x;
				shakeAmountY = SeniaDefineScriptableObject.instance.battleShakeCameraParamLow.y;
				shakeTime = SeniaDefineScriptableObject.instance.battleShakeCameraParamLow.z;
				break;

			case ShakeCameraParam.Medium:
				shakeAmountX = SeniaDefineScriptableObject.instance.battleShakeCameraParamMedium.x;
				shakeAmountY = SeniaDefineScriptableObject.instance.battleShakeCameraParamMedium.y;
				shakeTime = SeniaDefineScriptableObject.instance.battleShakeCameraParamMedium.z;

				break;

			case ShakeCameraParam.High:
				shakeAmountX = SeniaDefineScriptableObject.instance.battleShakeCameraParamHigh.x;
				shakeAmountY = SeniaDefineScriptableObject.instance.battleShakeCameraParamHigh.y;
				shakeTime = SeniaDefineScriptableObject.instance.battleShakeCameraParamHigh.z;
				break;

			// An unknown level leaves every value at 0, so the coroutine started below ends at
			// once and only resets the position.
			default:
				Debug.LogError("OnShakeEvent: error args");
				break;
		}

		coroutineHandle = Timing.RunCoroutine(StartShakeCamera(shakeAmountX, shakeAmountY, shakeTime));
	}

	/// <summary>
	/// Each frame, x is offset by a slow sine of Time.time and y by a sine a hundred times faster,
	/// until shakeTime runs out; e.g. 0.3 seconds at 60 fps lasts about 18 frames.
	/// </summary>
	IEnumerator<float> StartShakeCamera(float shakeAmountX, float shakeAmountY, float shakeTime)
	{
		while(shakeTime > 0)
		{		
			transform.localPosition = new Vector3(originalPos.x + shakeAmountX * Mathf.Sin(Time.time), 
				                          originalPos.y + shakeAmountY * Mathf.Sin(Time.time * 100.0f),
				                          originalPos.z);

			shakeTime -= Time.deltaTime;
			yield return Timing.WaitForOneFrame;
		}

		transform.localPosition = originalPos;
	}
}
