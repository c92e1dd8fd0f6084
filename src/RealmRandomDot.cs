/*
 * Activates a dot and tweens it toward a point scaled by a random factor of 0.8 to 1.2 over 0.3 to
 * 0.6 seconds, then destroys it. The same factor sets its size, so 13 becomes 10.4 to 15.6.
 */
using UnityEngine;

public class RealmRandomDot : MonoBehaviour {
    public RectTransform dot;

    public void OnMove(float x, float y) {
        var sTime = Random.Range(0.3f, 0.6f);
        var range = Random.Range(0.8f, 1.2f);
        gameObject.SetActive(true);
        dot.sizeDelta = new Vector2(13 * range, 13 * range);
        LeanTween.move(dot, new Vector3(x * range, y * range, 0), sTime).setDestroyOnComplete(true);
    }
}
