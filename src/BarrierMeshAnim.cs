/*
 * Animates a 4x4 sprite sheet on the renderer's material by setting its texture offset and scale
 * every frame, starting after a half-second delay.
 */
using UnityEngine;

public class BarrierMeshAnim : MonoBehaviour
{
    Material thisMaterial;
    ParticleSystem thisPS;
    float timer;
    float delay = 0.5f;
    int uvX = 4;
    int uvY = 4;
    int animSpeed = 16;


    void OnEnable()
    {
        timer = 0f;
        thisMaterial = GetComponent<Renderer>().material;
        thisPS = GetComponent<ParticleSystem>();
    }

    void Update()
    {

        if (delay <= 0)
        {
            timer += Time.deltaTime;
        }
        else
        {
            delay -= Time.deltaTime;
        }

        // With 16 cells at 16 per second the loop lasts one second; e.g. timer 0.3 gives 4.8,
        // truncated to index 4, so u=0, v=1.
        var index = (int)(timer * animSpeed) % (uvX * uvY);
        var size = new Vector2(1.0f / uvX, 1.0f / uvY);
        var u = index % uvX;
        var v = index / uvX;
        // Rows count down from the top of the texture: v=1 gives offset y 1 - 0.25 - 0.25 = 0.5,
        // and v=0 gives 0.75.
        var offset = new Vector2(u * size.x, 1f - size.y - v * size.y);

        thisMaterial.mainTextureOffset = offset;
        thisMaterial.mainTextureScale = size;
    }
}
