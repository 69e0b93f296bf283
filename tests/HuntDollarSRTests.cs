/*
 * Checks that HuntDollarSR renames its object, and each child with a collider whether active or
 * not, to "CharcoalBriquette(Clone)" three seconds after it starts. Children without a collider
 * keep their names.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one static loop, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HuntDollarSRTests
{
    [Fact]
    public void RenamesObjectAndColliderChildrenThreeSecondsAfterStart()
    {
        GameObject root = new GameObject("Spawned");
        GameObject collider = new GameObject("Col");
        GameObject hidden = new GameObject("HiddenCol");
        GameObject plain = new GameObject("Plain");
        collider.AddComponent<SphereCollider>();
        hidden.AddComponent<SphereCollider>();
        hidden.SetActive(false);
        foreach (GameObject child in new[] { collider, hidden, plain }) child.transform.SetParent(root.transform);
        root.AddComponent<HuntDollarSR>();

        // The first step starts the script; 2.8 s later the names are unchanged, and 0.3 s after
        // that they have changed.
        Engine.Step(0.1f);
        Engine.Step(2.8f);
        Assert.Equal("Spawned", root.name);
        Assert.Equal("Col", collider.name);

        Engine.Step(0.3f);
        Assert.Equal("CharcoalBriquette(Clone)", root.name);
        Assert.Equal("CharcoalBriquette(Clone)", collider.name);
        Assert.Equal("CharcoalBriquette(Clone)", hidden.name);
        Assert.Equal("Plain", plain.name);
    }
}
