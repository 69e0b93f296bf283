/*
 * Checks that CryErosionDriver writes Burn into each renderer's _ErosionValue through property
 * blocks and turns renderers off at full burn. BurnOver eases Burn up to one over a given time,
 * and Restore sets everything back to zero and shows all renderers. Edit mode is tested by
 * clearing the shared Application.isPlaying flag, which finally sets back.
 */
using UnityEngine;
using Xunit;

public class CryErosionDriverTests
{
    static readonly int Erosion = Shader.PropertyToID("_ErosionValue");
    static readonly int Tint = Shader.PropertyToID("_Tint");
    readonly GameObject go = new GameObject("Statue");
    readonly Renderer first, second;
    readonly CryErosionDriver driver;

    public CryErosionDriverTests()
    {
        first = Child("First");
        second = Child("Second");
        driver = go.AddComponent<CryErosionDriver>();
    }

    Renderer Child(string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(go.transform);
        return child.AddComponent<Renderer>();
    }

    static float Get(Renderer r, int id)
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        r.GetPropertyBlock(block);
        return block.GetFloat(id);
    }

    /// <summary>
    /// Reads the current block first, so writing one value keeps the others, as the tint check
    /// relies on.
    /// </summary>
    static void Set(Renderer r, int id, float value)
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        r.GetPropertyBlock(block);
        block.SetFloat(id, value);
        r.SetPropertyBlock(block);
    }

    [Fact]
    public void WritesBurnToOwnListInEditModeKeepingOtherValues()
    {
        // A null entry and an unlisted second renderer, so only first should receive Burn.
        driver.Renderers = new[] { null, first };
        Set(first, Tint, 0.4f);
        driver.Burn = 0.25f;
        Application.isPlaying = false;
        try
        {
            go.SendMessage("OnValidate");
            Assert.Equal((0.25f, 0.4f, 0f), (Get(first, Erosion), Get(first, Tint), Get(second, Erosion)));
            Set(first, Erosion, 0.5f);
            // With Burn unchanged, an edit-mode step leaves the outside 0.5 in place; once Burn
            // changes, the next step writes it.
            Engine.Step(0.1f);
            Assert.Equal(0.5f, Get(first, Erosion));
            driver.Burn = 1f;
            Engine.Step(0.1f);
            Assert.Equal(1f, Get(first, Erosion));
            Assert.False(first.enabled);
        }
        finally { Application.isPlaying = true; }
    }

    [Fact]
    public void BurnOverRisesFromCurrentBurnThenRestoreShowsAll()
    {
        second.gameObject.SetActive(false);
        driver.Burn = 0.5f;
        // Going from 0.5 to 1 over 1 s, half a second gives 0.5 + 0.5 × 0.5 = 0.75, and the
        // inactive second renderer is written too.
        driver.BurnOver(1f);
        Engine.Step(0.5f);
        Assert.Equal(0.75f, driver.Burn, 3);
        Assert.Equal(0.75f, Get(second, Erosion), 3);
        // A total of 1.1 s passes the one-second end, and Burn stops at exactly 1.
        Engine.Step(0.6f);
        Assert.Equal(1f, driver.Burn);
        Assert.False(first.enabled || second.enabled);

        driver.Restore();
        Assert.Equal(0f, driver.Burn);
        Assert.Equal((0f, 0f), (Get(first, Erosion), Get(second, Erosion)));
        Assert.True(first.enabled && second.enabled);
    }

    [Fact]
    public void BurnOverZeroSecondsBurnsAtOnceAndEditModeDoesNotAdvance()
    {
        driver.BurnOver(0f);
        Assert.Equal(1f, driver.Burn);
        driver.Restore();
        driver.BurnOver(1f);
        Application.isPlaying = false;
        // In edit mode the step does not advance BurnOver, so Burn stays at the 0 left by Restore.
        try { Engine.Step(0.5f); }
        finally { Application.isPlaying = true; }
        Assert.Equal(0f, driver.Burn);
    }
}
