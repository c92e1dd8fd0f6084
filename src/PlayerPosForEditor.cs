/*
 * Draws a sphere gizmo at the object's position in the editor, using the configured color and
 * radius.
 */
using UnityEngine;

public class PlayerPosForEditor : MonoBehaviour
{
    public Color DrawColor = Color.red;
    public float DrawSize = 0.5f;

    void OnDrawGizmos()
    {
        Gizmos.color = DrawColor;
        Gizmos.DrawSphere(transform.position, DrawSize);
    }
}
