/*
 * The start: plays the engine's and the game's part for each script on the stand-ins of stubs/,
 * stepping the loop with Engine.Step and printing what each script did.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FistVR;
using GarlaTro.Rifle.Maynard;
using UnityEngine;

/// <summary>
/// Runs six scripts one after another in a hand-driven engine loop: each demo builds objects, sets
/// their fields, advances time with Engine.Step and prints the state the script left behind.
/// Objects whose fields must be in place before Awake are built inactive and activated only once
/// they are set up. The demos share the static clock, because Engine.Step only ever adds to
/// Time.time, so a time printed in a later demo includes every earlier step. The Maynard demo sets
/// the static GM fields before it builds its rifle.
/// </summary>
static class Program
{
    static void Main()
    {
        // ActivateRandom steps no frames, so the clock is still 0 when Cooldown starts; moving a
        // stepping demo ahead of Cooldown would shift every time Cooldown prints.
        ActivateRandom();
        Cooldown();
        Erosion();
        Lace();
        Rename();
        Maynard();
    }

    // A child built inactive, so its fields are set before Awake, as a loaded scene has them.
    static T Child<T>(GameObject parent, string name) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The clock moves by count × deltaTime; for example, Steps(20, 0.1f) adds 2 s.
    /// </summary>
    static void Steps(int count, float deltaTime)
    {
        for (int i = 0; i < count; i++) Engine.Step(deltaTime);
    }

    static void ActivateRandom()
    {
        Console.WriteLine("== ComponentActivateRandomRuntime");
        GameObject crate = new GameObject("Crate");
        // Each tuple configures one child through Probability, Group and SelectionStart: the two
        // group-0 children start at 0, and the three group-1 children start at 0, 0.34 and 0.67.
        var specs = new (string name, float probability, int group, float start)[]
        {
            ("Always", 1f, 0, 0f), ("Coin", 0.5f, 0, 0f),
            ("LootA", 0.33f, 1, 0f), ("LootB", 0.32f, 1, 0.34f), ("LootC", 0.33f, 1, 0.67f),
        };
        List<GameObject> children = new List<GameObject>();
        foreach (var s in specs)
        {
            GameObject go = new GameObject(s.name);
            // Engine.Runs is false for an inactive object, so the component gets no message until
            // SetActive(true) and the values set below are already in place.
            go.SetActive(false);
            go.transform.SetParent(crate.transform);
            var c = go.AddComponent<ComponentActivateRandomRuntime>();
            c.Probability = s.probability;
            c.Group = s.group;
            c.SelectionStart = s.start;
            children.Add(go);
        }
        // Activation happens only after every child is configured, so each child is switched on
        // with all of its siblings already set.
        foreach (GameObject go in children) go.SetActive(true);
        // Zip pairs children with specs by position, which holds because children were filled in
        // specs order; since no frame is stepped, activeSelf shows only what activation itself
        // left on or off.
        foreach (var (go, s) in children.Zip(specs))
            Console.WriteLine($"{go.name} (p {s.probability}, group {s.group}, window from {s.start}): {(go.activeSelf ? "on" : "off")}");
    }

    static void Cooldown()
    {
        Console.WriteLine("== CooldownSound");
        GameObject rifle = new GameObject("ClosedBolt");
        // The rifle stays inactive while the weapon, its chamber and the sound settings are
        // attached, so no message reaches them before they are complete.
        rifle.SetActive(false);
        ClosedBoltWeapon weapon = rifle.AddComponent<ClosedBoltWeapon>();
        weapon.Chamber = Child<FVRFireArmChamber>(rifle, "Chamber");
        CooldownSound sound = rifle.AddComponent<CooldownSound>();
        // AudioClip.Create makes the clip length 88200 / 44100 = 2 s.
        sound.audioClips = new[] { AudioClip.Create("Sizzle", 88200, 1, 44100, false) };
        sound.volume = 0.8f;
        sound.minShots = 4;
        sound.maxShots = 4;
        rifle.SetActive(true);
        // A single frame runs Start for the new behaviours, because Engine.Step starts unstarted
        // behaviours first; only then is the AudioSource looked up on the rifle.
        Engine.Step(0.1f);
        AudioSource source = rifle.GetComponent<AudioSource>();
        Console.WriteLine($"AudioSource: spatialBlend {source.spatialBlend}, playOnAwake {source.playOnAwake}, {source.rolloffMode}");
        // Each shot loads a fresh live round, steps 0.05 s, spends it with Chamber.Fire and steps
        // another 0.05 s, so the script sees one frame with the round live and one with it spent.
        // Three shots move the clock 0.3 s. Chamber.Fire does not call the firearm's Fire, so
        // ShotsFired is unchanged.
        void Shots(int count)
        {
            for (int i = 0; i < count; i++)
            {
                weapon.Chamber.Autochamber(FireArmRoundClass.Ball);
                Engine.Step(0.05f);
                weapon.Chamber.Fire();
                Engine.Step(0.05f);
            }
            // Played is never cleared, so this count is the running total across both volleys.
            Console.WriteLine($"t {Time.time:F2}: {count} shots, clips played {source.Played.Count}");
        }
        Shots(3);
        // 20 frames of 0.1 s make a 2 s pause, which the next line compares with resetTime.
        Steps(20, 0.1f);
        Console.WriteLine($"t {Time.time:F2}: paused 2 s (over resetTime {sound.resetTime})");
        Shots(4);
        // Three more seconds pass before the whole play list is printed, with the time each clip
        // started.
        Steps(30, 0.1f);
        foreach (var p in source.Played) Console.WriteLine($"played {p.clip.name} ({p.clip.length} s) at t {p.time:F2}, volume {p.volume}");
    }

    static void Erosion()
    {
        Console.WriteLine("== CryErosionDriver");
        // PropertyToID returns the same id for the same name, so this id matches the one any
        // script asks for with "_ErosionValue".
        int id = Shader.PropertyToID("_ErosionValue");
        GameObject statue = new GameObject("Statue");
        Renderer[] renderers = { Child<Renderer>(statue, "Body"), Child<Renderer>(statue, "Base") };
        CryErosionDriver driver = statue.AddComponent<CryErosionDriver>();
        // One block is reused for every read: GetPropertyBlock replaces the block's values with a
        // copy of that renderer's own values, so nothing carries over from the previous renderer.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        void Show(string when)
        {
            Console.WriteLine(when + ": Burn " + driver.Burn.ToString("F2") + string.Concat(renderers.Select(r =>
            {
                r.GetPropertyBlock(block);
                return $", {r.gameObject.name} _ErosionValue {block.GetFloat(id):F2} {(r.enabled ? "shown" : "hidden")}";
            })));
        }
        // With isPlaying false, Engine runs only scripts marked ExecuteInEditMode; OnValidate is
        // sent by hand here, because Engine.Step never calls it.
        Application.isPlaying = false;
        driver.Burn = 0.3f;
        statue.SendMessage("OnValidate");
        Show("edit mode, OnValidate");
        // Play mode is restored before BurnOver, so the steps below reach the driver whether or
        // not it is marked ExecuteInEditMode.
        Application.isPlaying = true;
        driver.Burn = 0f;
        driver.BurnOver(1f);
        // Five steps of 0.25 s cover 1.25 s, a quarter second past the 1 passed to BurnOver, and
        // each step prints its elapsed time.
        for (int i = 0; i < 5; i++)
        {
            Engine.Step(0.25f);
            Show($"BurnOver(1) +{0.25f * (i + 1):F2} s");
        }
        driver.Restore();
        Show("Restore()");
    }

    static void Lace()
    {
        Console.WriteLine("== GunStockLace");
        GameObject gun = new GameObject("Lace");
        // Quaternion.Euler(0, 90, 0) turns forward (0, 0, 1) into (1, 0, 0), the start direction
        // the end of this demo compares against.
        gun.transform.position = new Vector3(0f, 1f, 0f);
        gun.transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
        GunStockLace lace = gun.AddComponent<GunStockLace>();
        // Bit 8 matches the wall's layer; the stub's Raycast skips any object whose layer bit is
        // not in the mask.
        lace.collisionMask = 1 << 8;
        lace.showGizmos = true;
        // A wall 0.3 m behind the lace: a sphere so large that it is flat here.
        GameObject wall = new GameObject("Wall") { layer = 8 };
        // The sphere's near surface is at z −100.3 + 100 = −0.3. After the gun has moved 0.6 m in
        // x it is at −100.3 + √(10000 − 0.36) ≈ −0.3018, under 2 mm away, so the wall is nearly
        // flat along the path.
        wall.transform.position = new Vector3(0f, 1f, -100.3f);
        wall.AddComponent<SphereCollider>().radius = 100f;
        // The printed figure is asin(0.3 / 0.5) ≈ 36.9 degrees.
        Console.WriteLine("wall on layer 8, 0.3 m behind: the 0.5 m lace reaches it near 37 degrees");
        // A first frame runs Start before the gun begins to move.
        Engine.Step(0.02f);
        for (int i = 1; i <= 40; i++)
        {
            // From step 21 the wall object is inactive, and Raycast only tests active objects, so
            // nothing on layer 8 is left to hit.
            if (i == 21) { wall.SetActive(false); Console.WriteLine("wall removed"); }
            // Each step moves the gun 0.03 m along x, taking it from x 0 to x 1.2 over 40 steps.
            gun.transform.position = gun.transform.position + new Vector3(0.03f, 0f, 0f);
            Engine.Step(0.02f);
            // This is the gun's local down in world space; its angle from world down is printed on
            // every second step.
            Vector3 down = gun.transform.rotation * new Vector3(0f, -1f, 0f);
            if (i % 2 == 0) Console.WriteLine($"step {i}: gun x {gun.transform.position.x:F2}, angle from rest {Vector3.Angle(new Vector3(0f, -1f, 0f), down):F1} (max {lace.maxDeviationAngle})");
        }
        Vector3 f = gun.transform.forward;
        Console.WriteLine($"start twist kept: forward ({f.x:F2}, {f.y:F2}, {f.z:F2}), at start (1, 0, 0)");
        // OnDrawGizmos is sent by hand because Engine.Step never calls it.
        gun.SendMessage("OnDrawGizmos");
        // The Gizmos lists are static and never cleared, so they hold everything drawn by any
        // script so far in the run.
        foreach (var l in Gizmos.Lines) Console.WriteLine($"gizmo line ({l.color.r}, {l.color.g}, {l.color.b}) from y {l.from.y:F2} to ({l.to.x:F2}, {l.to.y:F2}, {l.to.z:F2})");
        foreach (var s in Gizmos.WireSpheres) Console.WriteLine($"gizmo wire sphere ({s.color.r}, {s.color.g}, {s.color.b}) at ({s.center.x:F2}, {s.center.y:F2}, {s.center.z:F2}) r {s.radius}");
    }

    static void Rename()
    {
        Console.WriteLine("== HuntDollarSR");
        GameObject coin = new GameObject("Coin");
        // Two children carry sphere colliders, and the second of those is deactivated below; the
        // third child has none.
        GameObject[] children = { new GameObject("Hitbox"), new GameObject("SpareHitbox"), new GameObject("Glint") };
        children[0].AddComponent<SphereCollider>();
        children[1].AddComponent<SphereCollider>();
        children[1].SetActive(false);
        foreach (GameObject c in children) c.transform.SetParent(coin.transform);
        coin.AddComponent<HuntDollarSR>();
        string Names() { return coin.name + ", " + string.Join(", ", children.Select(c => c.name + (c.activeSelf ? "" : " (inactive)"))); }
        // This first 0.5 s frame runs Start, and the labels count from it: 5 × 0.5 = 2.5 s, then
        // 0.6 s more gives 3.1 s. Time.time itself is larger because of the earlier demos.
        Engine.Step(0.5f);
        Console.WriteLine("at spawn: " + Names());
        Steps(5, 0.5f);
        Console.WriteLine("2.5 s after Start: " + Names());
        Engine.Step(0.6f);
        Console.WriteLine("3.1 s after Start: " + Names());
    }

    static FVRViveHand Hand(string name)
    {
        FVRViveHand hand = new GameObject(name).AddComponent<FVRViveHand>();
        // The palm is the hand's own transform, so moving the hand object moves its palm; the
        // Maynard demo relies on this when it places the left hand.
        hand.PalmTransform = hand.transform;
        return hand;
    }

    // The rifle as the game's prefab has it: its parts on child objects, all set before Awake.
    static MaynardRifle BuildRifle(string name)
    {
        GameObject go = new GameObject(name);
        // The root stays inactive until every part is assigned, so the rifle's Awake sees a
        // complete set of parts.
        go.SetActive(false);
        MaynardRifle rifle = go.AddComponent<MaynardRifle>();
        rifle.Chamber = Child<FVRFireArmChamber>(go, "Chamber");
        rifle.NippleChamber = Child<FVRFireArmChamber>(go, "Nipple");
        // Autochamber copies the chamber's RoundType onto the round it creates, so every round
        // later placed on the nipple is a PercussionCap.
        rifle.NippleChamber.RoundType = FireArmRoundType.PercussionCap;
        rifle.NippleChamber.transform.position = new Vector3(0f, 0.05f, -0.1f);
        rifle.ForeGrip = Child<FVRAlternateGrip>(go, "ForeGrip");
        rifle.Lever = Child<Transform>(go, "Lever");
        rifle.Barrel = Child<Transform>(go, "Barrel");
        rifle.LeverLink = Child<Transform>(go, "LeverLink");
        rifle.Hammer = Child<Transform>(go, "Hammer");
        rifle.Hammer.position = new Vector3(0f, 0.06f, -0.12f);
        rifle.HammerRots = new Vector2(0f, -40f);
        rifle.Trigger = Child<Transform>(go, "Trigger");
        rifle.TriggerRots = new Vector2(0f, 20f);
        rifle.PrimerSparks = Child<ParticleSystem>(go, "Sparks");
        go.SetActive(true);
        return rifle;
    }

    static void Maynard()
    {
        Console.WriteLine("== MaynardRifle");
        FVRViveHand right = Hand("RightHand"), left = Hand("LeftHand");
        right.OtherHand = left;
        left.OtherHand = right;
        // These are static globals, so any later object that reads GM sees these two hands and
        // this player body.
        GM.CurrentMovementManager = new FVRMovementManager { Hands = new[] { right, left } };
        GM.CurrentPlayerBody = new FVRPlayerBody();
        MaynardRifle rifle = BuildRifle("Maynard");
        // This is the index into AudioEvents up to which events have already been printed.
        int heard = 0;
        // Runs count frames of 0.02 s. TriggerDown and TouchpadDown are cleared after the first
        // frame, so a press reads as "down" for exactly one frame, while TriggerFloat,
        // TouchpadAxes and VelLinearWorld keep their values.
        void Frames(int count, string what)
        {
            Engine.Step(0.02f);
            right.Input.TriggerDown = right.Input.TouchpadDown = false;
            Steps(count - 1, 0.02f);
            // Only events recorded since the last print are listed; enum values of 50 or more are
            // printed by number.
            string events = string.Join(" ", rifle.AudioEvents.Skip(heard).Select(e => (int)e < 50 ? e.ToString() : "event " + (int)e));
            heard = rifle.AudioEvents.Count;
            Console.WriteLine($"{what}: lever {rifle.Lever.localEulerAngles.x:F0}, barrel {rifle.Barrel.localEulerAngles.x:F0}, link {rifle.LeverLink.localEulerAngles.x:F0}, " +
                $"hammer {rifle.Hammer.localEulerAngles.x:F0}, trigger {rifle.Trigger.localEulerAngles.x:F0}, chamber {Describe(rifle.Chamber)}, nipple {Describe(rifle.NippleChamber)}, " +
                $"gas out {rifle.IsBreachOpenForGasOut}, shots {rifle.ShotsFired}, sparks {rifle.PrimerSparks.Emitted}{(events == "" ? "" : ", heard " + events)}");
        }
        // Moves the left hand 5 frames of step metres along z (5 × 0.01 = 0.05 m in all) while
        // VelLinearWorld points the opposite way along z, then zeroes the velocity and prints
        // after 6 more frames.
        void Rack(float step, string what)
        {
            left.Input.VelLinearWorld = new Vector3(0f, 0f, step > 0f ? -1f : 1f);
            for (int i = 0; i < 5; i++)
            {
                left.transform.position = left.transform.position + new Vector3(0f, 0f, step);
                Engine.Step(0.02f);
            }
            left.Input.VelLinearWorld = Vector3.zero;
            Frames(6, what);
        }
        // The touchpad reads as newly pressed on the first of the 10 frames only, while its axes
        // stay at y for all of them.
        void Touchpad(float y, string what)
        {
            right.Input.TouchpadDown = true;
            right.Input.TouchpadAxes = new Vector2(0f, y);
            Frames(10, what);
        }

        // BeginInteraction sets the hand's CurrentInteractable, so on every frame the hand's
        // Update calls UpdateInteraction on the rifle.
        rifle.BeginInteraction(right);
        Frames(1, "grabbed");
        left.transform.position = new Vector3(0f, 0f, 0.5f);
        rifle.ForeGrip.BeginInteraction(left);
        rifle.AltGrip = rifle.ForeGrip;
        Rack(-0.01f, "hands racked together");
        rifle.Chamber.Autochamber(FireArmRoundClass.Ball);
        Frames(1, "cartridge loaded");
        Rack(0.01f, "hands racked apart");
        Rack(-0.01f, "racked together with a live round, touchpad not held");
        rifle.ForeGrip.EndInteraction(left);
        rifle.AltGrip = null;
        Touchpad(-1f, "touchpad down");
        rifle.NippleChamber.Autochamber(FireArmRoundClass.Ball);
        Frames(1, "primer placed on the nipple");
        Touchpad(-1f, "touchpad down again");
        Touchpad(1f, "touchpad up");
        right.Input.TriggerFloat = 1f;
        right.Input.TriggerDown = true;
        Frames(1, "trigger pressed");
        right.Input.TriggerFloat = 0f;
        Frames(1, "trigger let go");

        // The left hand now holds nothing. For one frame it sits on the hammer with a velocity of
        // 2 m/s toward −z.
        left.transform.position = rifle.Hammer.position;
        left.Input.VelLinearWorld = new Vector3(0f, 0f, -2f);
        Frames(1, "support hand swipes back past the hammer");
        left.Input.VelLinearWorld = Vector3.zero;
        // 15 frames of 0.02 s keep the hand still for 0.3 s.
        Frames(15, "support hand still");
        left.transform.position = rifle.NippleChamber.transform.position;
        left.Input.VelLinearWorld = new Vector3(2f, 0f, 0f);
        Frames(1, "support hand flicks the nipple");
        left.Input.VelLinearWorld = Vector3.zero;

        // For one frame the left hand hovers a slot that holds a percussion cap; RoundType and
        // FChambers are printed during the hover and again after it.
        FVRQuickBeltSlot slot = new GameObject("Slot").AddComponent<FVRQuickBeltSlot>();
        slot.HeldObject = new GameObject("Cap").AddComponent<FVRFireArmRound>();
        ((FVRFireArmRound)slot.HeldObject).RoundType = FireArmRoundType.PercussionCap;
        left.CurrentHoveredQuickbeltSlot = slot;
        Engine.Step(0.02f);
        Console.WriteLine($"hovering a cap: RoundType {rifle.RoundType}, FChambers {string.Join(", ", rifle.FChambers.Select(c => c.gameObject.name))}");
        left.CurrentHoveredQuickbeltSlot = null;
        Engine.Step(0.02f);
        Console.WriteLine($"hover ended: RoundType {rifle.RoundType}, FChambers {string.Join(", ", rifle.FChambers.Select(c => c.gameObject.name))}");

        Touchpad(-1f, "touchpad down");
        // In this stub, EjectRound only empties the chamber and moves the old round to the given
        // position; the velocity arguments are unused.
        rifle.Chamber.EjectRound(rifle.Chamber.transform.position, Vector3.zero, Vector3.zero, false);
        Frames(1, "spent case taken out");
        rifle.Chamber.Autochamber(FireArmRoundClass.Ball);
        rifle.NippleChamber.Autochamber(FireArmRoundClass.Tracer);
        Frames(1, "reloaded, new cap");
        Touchpad(1f, "touchpad up");
        // The round list and flags are read off this rifle, applied to a freshly built copy
        // (rounds first, then flags), and the copy's flags are printed for comparison.
        List<FireArmRoundClass> rounds = rifle.GetChamberRoundList();
        Dictionary<string, string> flags = rifle.GetFlagDic();
        Console.WriteLine($"saved: rounds {string.Join(", ", rounds)}; flags {string.Join(", ", flags.Select(f => f.Key + "=" + f.Value))}");
        MaynardRifle copy = BuildRifle("MaynardCopy");
        copy.SetLoadedChambers(rounds);
        copy.ConfigureFromFlagDic(flags);
        Console.WriteLine($"restored: chamber {Describe(copy.Chamber)}, nipple {Describe(copy.NippleChamber)}, hammer {copy.Hammer.localEulerAngles.x:F0}, " +
            $"flags {string.Join(", ", copy.GetFlagDic().Select(f => f.Key + "=" + f.Value))}");
    }

    /// <summary>
    /// An empty chamber prints "empty", and a full one prints spent or live, its type and its class
    /// (for example "live PercussionCap Tracer"); either form gets " (open)" when IsAccessible is
    /// true.
    /// </summary>
    static string Describe(FVRFireArmChamber chamber)
    {
        if (!chamber.IsFull) return "empty" + (chamber.IsAccessible ? " (open)" : "");
        FVRFireArmRound round = chamber.GetRound();
        return $"{(round.IsSpent ? "spent" : "live")} {round.RoundType} {round.RoundClass}" + (chamber.IsAccessible ? " (open)" : "");
    }
}
