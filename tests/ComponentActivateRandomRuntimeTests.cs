/*
 * Checks which sibling objects under one root ComponentActivateRandomRuntime leaves active. In one
 * group, back-to-back windows [start, start + probability] share a roll, so exactly one of them
 * wins. Group 0 goes by probability alone, and a probability of one stays on outside its window.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentActivateRandomRuntimeTests
{
    // Children are built inactive and woken one by one, as a loaded scene wakes them.
    static GameObject[] Scene(params (float probability, int group, float start)[] specs)
    {
        GameObject root = new GameObject("Root");
        GameObject[] children = specs.Select(s =>
        {
            GameObject go = new GameObject("Child");
            go.SetActive(false);
            go.transform.SetParent(root.transform);
            var c = go.AddComponent<ComponentActivateRandomRuntime>();
            (c.Probability, c.Group, c.SelectionStart) = s;
            return go;
        }).ToArray();
        // Scripts wake only after every child is built and parented, so the first script to wake
        // already has all its siblings under the root.
        foreach (GameObject go in children) go.SetActive(true);
        return children;
    }

    // The window after [0, end]: no float roll falls between the two.
    static float Next(float end) { return System.MathF.BitIncrement(end); }

    [Fact]
    public void GroupSharesOneRollAcrossWindowsAndUngroupedRollAlone()
    {
        for (int i = 0; i < 20; i++)
        {
            // Group 2's windows are [0, 0.3] and from just past 0.3 to 1.0, so any roll in [0, 1]
            // lands in exactly one of them.
            GameObject[] c = Scene((0.5f, 1, 0f), (0.5f, 1, Next(0.5f)), (0.3f, 2, 0f), (0.7f, 2, Next(0.3f)), (1f, 0, 0f), (0f, 0, 0f));
            Assert.Equal(1, c.Take(2).Count(go => go.activeSelf));
            Assert.Equal(1, c.Skip(2).Take(2).Count(go => go.activeSelf));
            Assert.True(c[4].activeSelf);
            Assert.False(c[5].activeSelf);
        }
    }

    [Fact]
    public void ProbabilityOfOneStaysOnOutsideItsWindow()
    {
        GameObject[] c = Scene((1f, 3, 2f), (0f, 3, 2f));
        Assert.True(c[0].activeSelf);
        Assert.False(c[1].activeSelf);
    }
}
