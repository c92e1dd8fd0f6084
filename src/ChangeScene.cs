/*
 * Awake is empty, so this component does nothing when loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class ChangeScene : MonoBehaviour
{
    void Awake()
    {
        
    }
}
