/*
 * Switches objects off at load when a random roll misses. Ungrouped objects roll alone. The first
 * grouped one to wake rolls once per group number for every such component under its root, so
 * siblings test one shared value against their own windows.
 */
using System.Collections.Generic;
using UnityEngine;

/// Activates this GameObject randomly; Group siblings may share one roll.
public class ComponentActivateRandomRuntime : MonoBehaviour
{
    public float Probability;
    public int Group = 0;
    public float SelectionStart = 0f;

    [System.NonSerialized]
    private bool rollResolved = false;
    [System.NonSerialized]
    private float sharedRoll = 0f;

    private void Awake()
    {
        if (Probability >= 1f) return;

        bool shouldActivate;
        if (Group != 0)
        {
            if (!rollResolved)
            {
                ResolveGroupRollsForRoot();
            }
            // The window is inclusive: with SelectionStart 0.25 and Probability 0.25 the object
            // stays on for rolls from 0.25 to 0.5, so non-overlapping windows in one group leave
            // at most one object on.
            shouldActivate = sharedRoll >= SelectionStart && sharedRoll <= SelectionStart + Probability;
        }
        else
        {
            shouldActivate = Random.value <= Probability;
        }

        if (!shouldActivate) gameObject.SetActive(false);
    }

    private void ResolveGroupRollsForRoot()
    {
        ComponentActivateRandomRuntime[] all = transform.root.GetComponentsInChildren<ComponentActivateRandomRuntime>(true);
        Dictionary<int, float> rolls = new Dictionary<int, float>();
        for (int i = 0; i < all.Length; i++)
        {
            ComponentActivateRandomRuntime other = all[i];
            // Components already given a value keep it, so a later Awake in the same hierarchy
            // does not re-roll them.
            if (other.Group == 0 || other.rollResolved) continue;
            float value;
            if (!rolls.TryGetValue(other.Group, out value))
            {
                value = Random.value;
                rolls[other.Group] = value;
            }
            other.sharedRoll = value;
            other.rollResolved = true;
        }
    }
}
