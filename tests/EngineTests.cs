/*
 * Checks that an AutoDestroyGameObject with a one-second delay still shows its object at 0.5 s and
 * hides it by 1.1 s.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void AutoDestroyGameObject_HidesItsObjectAfterTheDelay()
    {
        Game.Start();
        var go = new GameObject("effect");
        go.SetActive(false);
        go.AddComponent<AutoDestroyGameObject>().delayTime = 1f;
        go.SetActive(true);

        Host.RunFor(0.5f);
        Assert.True(go.activeSelf);
        Host.RunFor(0.6f);
        Assert.False(go.activeSelf);
    }
}
