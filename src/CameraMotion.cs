/*
 * Moves the main camera by MotionVector at Speed units per second, then calls the callback once.
 * Enable fixes the target when it is called, and a later call replaces both target and callback.
 */
using UnityEngine;

public class CameraMotion : MonoBehaviour
{
    public float Speed = 8F;

    // 攝影機移動向量
    public Vector3 MotionVector;

    // 動作是否啟動
    private bool m_Enable;

    // 攝影機最後移動目標
    private Vector3 m_MotionTarget;

    // 動作完成後呼叫函數
    private event Callback m_MotionComplete;

    // 遊戲運行動作
    private void Update()
    {
        // 動案已經開啟
        if (m_Enable)
        {
            // MoveTowards stops exactly on the target, so this exact match becomes true on the
            // frame after arrival.
            if (Camera.main.transform.position == m_MotionTarget)
            {
                m_Enable = false;
                m_MotionComplete();
            }
            else
            {
                Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position, m_MotionTarget, Speed * Time.deltaTime);
            }
        }
    }

    // 開啟攝影機自訂動作
    // [callbackFunc] 完成時呼叫函數
    public void Enable(Callback callbackFunc)
    {
        m_Enable = true;
        m_MotionTarget = Camera.main.transform.position + MotionVector;
        m_MotionComplete = callbackFunc;
    }

    // 攝影機動作完成時呼叫
    public delegate void Callback();
}
