/*
 * Drives a MaynardRifle held in the right hand, which works the trigger, touchpad and buttons. The
 * left hand racks the fore grip or swipes past the hammer and nipple. Each frame is one 0.02 s
 * engine step, after which the one-frame Down inputs are cleared. The tests read results back from
 * transform angles, chamber flags, the rifle's audio event list and its shot and spark counters.
 * The last test saves rounds and the hammer flag and restores them onto fresh rifles.
 */
using System.Collections.Generic;
using System.Linq;
using FistVR;
using GarlaTro.Rifle.Maynard;
using UnityEngine;
using Xunit;

public class MaynardRifleTests
{
    const FirearmAudioEventType PrimerOn = (FirearmAudioEventType)52, Emptied = (FirearmAudioEventType)53, Struck = (FirearmAudioEventType)51, Flicked = (FirearmAudioEventType)50;
    readonly FVRViveHand right = Hand(), left = Hand();
    readonly MaynardRifle rifle = Rifle();

    // The player holds a new rifle in the right hand; the left hand is free, half a metre away.
    public MaynardRifleTests()
    {
        (right.OtherHand, left.OtherHand) = (left, right);
        GM.CurrentMovementManager = new FVRMovementManager { Hands = new[] { right, left } };
        GM.CurrentPlayerBody = new FVRPlayerBody();
        left.transform.position = new Vector3(0f, 0f, 0.5f);
        rifle.BeginInteraction(right);
        Step();
    }

    static FVRViveHand Hand()
    {
        FVRViveHand hand = new GameObject("Hand").AddComponent<FVRViveHand>();
        // The palm is the hand's own transform, so the palm position is wherever the test puts the
        // hand.
        hand.PalmTransform = hand.transform;
        return hand;
    }

    static T Part<T>(GameObject gun, float z = 0f) where T : Component, new()
    {
        GameObject part = new GameObject(typeof(T).Name);
        part.transform.SetParent(gun.transform);
        // Every part sits 5 cm up at the given z, so the hammer (z -0.12) and the nipple chamber
        // (z -0.1) each have their own point for the swipe tests.
        part.transform.position = new Vector3(0f, 0.05f, z);
        return part.AddComponent<T>();
    }

    static MaynardRifle Rifle()
    {
        GameObject go = new GameObject("Maynard");
        // Kept inactive until all references and rotation ranges are set, so the script wakes with
        // them in place.
        go.SetActive(false);
        MaynardRifle r = go.AddComponent<MaynardRifle>();
        (r.Chamber, r.NippleChamber, r.ForeGrip, r.PrimerSparks) = (Part<FVRFireArmChamber>(go), Part<FVRFireArmChamber>(go, -0.1f), Part<FVRAlternateGrip>(go), Part<ParticleSystem>(go));
        (r.Lever, r.Barrel, r.LeverLink, r.Hammer, r.Trigger) = (Part<Transform>(go), Part<Transform>(go), Part<Transform>(go), Part<Transform>(go, -0.12f), Part<Transform>(go));
        r.NippleChamber.RoundType = FireArmRoundType.PercussionCap;
        (r.HammerRots, r.TriggerRots) = (new Vector2(0f, -40f), new Vector2(0f, 20f));
        go.SetActive(true);
        return r;
    }

    void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(0.02f);
            // Down flags last one frame, as a press does; held values such as TriggerFloat and
            // TouchpadPressed stay as set.
            right.Input.TriggerDown = right.Input.TouchpadDown = right.Input.AXButtonDown = right.Input.BYButtonDown = false;
        }
    }

    void Touchpad(float y)
    {
        // TouchpadDown is true only in the first of the ten frames, so each call is one press at
        // axis y followed by nine more frames.
        right.Input.TouchpadDown = true;
        right.Input.TouchpadAxes = new Vector2(0f, y);
        Step(10);
    }

    // The left hand holds the fore grip and moves along z by perFrame for five frames.
    void Rack(float perFrame)
    {
        rifle.ForeGrip.BeginInteraction(left);
        left.Input.VelLinearWorld = new Vector3(0f, 0f, 1f);
        for (int i = 0; i < 5; i++)
        {
            // Rack(-0.01f) brings the hand 5 cm closer to the rifle at z 0, and Rack(0.01f) takes
            // it 5 cm away; VelLinearWorld stays +z in both.
            left.transform.position = left.transform.position + new Vector3(0f, 0f, perFrame);
            Step();
        }
        left.Input.VelLinearWorld = Vector3.zero;
        rifle.ForeGrip.EndInteraction(left);
        Step(10);
    }

    void Pull()
    {
        // A full trigger with a one-frame Down, then a released frame, so each Pull is one press
        // and release.
        right.Input.TriggerFloat = 1f;
        right.Input.TriggerDown = true;
        Step();
        right.Input.TriggerFloat = 0f;
        Step();
    }

    // The left hand passes a point at a velocity, then stops.
    void Swipe(Vector3 at, Vector3 velocity)
    {
        left.transform.position = at;
        left.Input.VelLinearWorld = velocity;
        Step();
        left.Input.VelLinearWorld = Vector3.zero;
    }

    /// <summary>
    /// Open only when the angle equals LeverAngleRange.x exactly, so a lever part of the way does
    /// not count.
    /// </summary>
    bool LeverOpen { get { return rifle.Lever.localEulerAngles.x == rifle.LeverAngleRange.x; } }
    /// <summary>
    /// A cocked hammer sits at -40°, the y of HammerRots set in Rifle().
    /// </summary>
    bool Cocked { get { return rifle.Hammer.localEulerAngles.x == -40f; } }

    List<FirearmAudioEventType> Heard(System.Action act)
    {
        // Only the events added while act runs are returned, in order.
        int before = rifle.AudioEvents.Count;
        act();
        return rifle.AudioEvents.Skip(before).ToList();
    }

    void Load()
    {
        rifle.Chamber.Autochamber(FireArmRoundClass.Ball);
        // The Tracer goes into the nipple chamber, whose RoundType is PercussionCap, as the cap.
        rifle.NippleChamber.Autochamber(FireArmRoundClass.Tracer);
    }

    [Fact]
    public void RackingTogetherOpensAndApartClosesTheLever()
    {
        Assert.Equal(new[] { FirearmAudioEventType.BreachOpen }, Heard(() => Rack(-0.01f)));
        Assert.True(LeverOpen);
        // Bringing the hands closer tips the barrel to 25° and the link to -25°.
        Assert.Equal((25f, -25f), (rifle.Barrel.localEulerAngles.x, rifle.LeverLink.localEulerAngles.x));
        Assert.True(rifle.Chamber.IsAccessible && rifle.IsBreachOpenForGasOut);
        rifle.Chamber.Autochamber(FireArmRoundClass.Ball);
        // Once a round is in, gas out is no longer reported after a step.
        Step();
        Assert.False(rifle.IsBreachOpenForGasOut);
        Assert.Equal(new[] { FirearmAudioEventType.BreachClose }, Heard(() => Rack(0.01f)));
        Assert.False(LeverOpen || rifle.Chamber.IsAccessible);
        Assert.Equal(0f, rifle.Barrel.localEulerAngles.x);
    }

    [Fact]
    public void RackingIgnoresDeadzoneAndLiveRoundNeedsTheTouchpad()
    {
        // A total of 4 mm of travel stays inside the deadzone.
        Rack(-0.0008f);
        Assert.Equal(0f, rifle.Lever.localEulerAngles.x);
        rifle.Chamber.Autochamber(FireArmRoundClass.Ball);
        // With a live round chambered, racking alone does not open the lever; holding the touchpad
        // lets it open.
        Rack(-0.01f);
        Assert.False(LeverOpen);
        right.Input.TouchpadPressed = true;
        Rack(-0.01f);
        Assert.True(LeverOpen);
    }

    [Fact]
    public void DownCocksThenOpensAndUpClosesThenDecocks()
    {
        Assert.Equal(new[] { FirearmAudioEventType.Prefire }, Heard(() => Touchpad(-1f)));
        Assert.True(Cocked && !LeverOpen);
        // The first down press cocks with Prefire and keeps the lever shut, and a second down
        // press opens it.
        Touchpad(-1f);
        Assert.True(LeverOpen);
        // In streamlined mode, BY first closes the open lever with the hammer still cocked. The
        // next BY drops the hammer with HammerHit, and AX cocks it again.
        right.IsInStreamlinedMode = true;
        right.Input.BYButtonDown = true;
        Step(10);
        Assert.True(Cocked && !LeverOpen);
        Assert.Equal(new[] { FirearmAudioEventType.HammerHit }, Heard(() => { right.Input.BYButtonDown = true; Step(); }));
        Assert.False(Cocked);
        right.Input.AXButtonDown = true;
        Step();
        Assert.True(Cocked);
    }

    [Fact]
    public void TriggerDropsHammerOnLivePrimerAndFiresTheCartridge()
    {
        Load();
        Touchpad(-1f);
        Assert.Equal(new[] { FirearmAudioEventType.HammerHit, Struck }, Heard(Pull));
        Assert.Equal(1, rifle.ShotsFired);
        // The one strike spends both the cartridge and the cap and leaves the hammer down.
        Assert.True(rifle.Chamber.IsSpent && rifle.NippleChamber.IsSpent && !Cocked);
        Assert.Equal(12, rifle.PrimerSparks.Emitted);
    }

    [Fact]
    public void NoShotWithoutLivePrimerUnlessDebugSkipsIt()
    {
        rifle.Chamber.Autochamber(FireArmRoundClass.Ball);
        Touchpad(-1f);
        // With no cap, the pull still drops the hammer but fires nothing.
        Pull();
        Assert.False(Cocked);
        Load();
        // A spent cap does no better, with no shot and no sparks, until DebugSkipPrimer lets the
        // cartridge fire without one.
        rifle.NippleChamber.Fire();
        Touchpad(-1f);
        Pull();
        Assert.Equal((0, 0), (rifle.ShotsFired, rifle.PrimerSparks.Emitted));
        rifle.DebugSkipPrimer = true;
        Touchpad(-1f);
        Pull();
        Assert.Equal(1, rifle.ShotsFired);
    }

    [Fact]
    public void TriggerNeedsAReleaseSinceTheGrabAndTheLeverClosed()
    {
        Load();
        Touchpad(-1f);
        rifle.EndInteraction(right);
        Assert.Equal(0f, rifle.Trigger.localEulerAngles.x);
        right.Input.TriggerFloat = 1f;
        // Grabbing with the trigger already held turns it to 20° but drops no hammer. The later
        // pull, made with the lever open, does nothing either, so the rifle ends still cocked with
        // no shot.
        rifle.BeginInteraction(right);
        right.Input.TriggerDown = true;
        Step();
        Assert.Equal(20f, rifle.Trigger.localEulerAngles.x);
        right.Input.TriggerFloat = 0f;
        Touchpad(-1f);
        Pull();
        Assert.True(Cocked && LeverOpen);
        Assert.Equal(0, rifle.ShotsFired);
    }

    [Fact]
    public void BackwardSwipeNearHammerCocksOnlyWithFreeSupportHand()
    {
        Vector3 hammer = rifle.Hammer.position, back = new Vector3(0f, 0f, -2f);
        // A sideways swipe leaves the hammer down, and so do a swipe while AltGrip holds the fore
        // grip and a swipe with UseHammerSwipeToCock off. Only the last backward swipe at 2 m/s
        // cocks it.
        Swipe(hammer, new Vector3(2f, 0f, 0f));
        rifle.AltGrip = rifle.ForeGrip;
        Swipe(hammer, back);
        rifle.AltGrip = null;
        rifle.UseHammerSwipeToCock = false;
        Swipe(hammer, back);
        Assert.False(Cocked);
        rifle.UseHammerSwipeToCock = true;
        Swipe(hammer, back);
        Assert.True(Cocked);
    }

    [Fact]
    public void FlickKnocksSpentCapOffAfterTheCockCooldown()
    {
        Vector3 nipple = rifle.NippleChamber.transform.position, flick = new Vector3(2f, 0f, 0f);
        Load();
        Touchpad(-1f);
        Step(10);
        // Three flicks leave the cap on: a live cap, a spent cap after the up press has decocked,
        // and a spent cap one frame after cocking. Ten frames later the flick knocks it off.
        Swipe(nipple, flick);
        rifle.NippleChamber.Fire();
        Touchpad(1f);
        Swipe(nipple, flick);
        Touchpad(-1f);
        Swipe(nipple, flick);
        Assert.True(rifle.NippleChamber.IsFull);
        Step(10);
        Assert.Equal(new[] { Flicked }, Heard(() => Swipe(nipple, flick)));
        Assert.False(rifle.NippleChamber.IsFull);
    }

    [Fact]
    public void NippleReachableOnlyCockedAndChamberChangesSoundOnce()
    {
        Assert.False(rifle.NippleChamber.IsAccessible);
        Touchpad(-1f);
        Assert.True(rifle.NippleChamber.IsAccessible);
        // Loading both chambers gives a single PrimerOn over five frames, and ejecting the main
        // round a single Emptied.
        Assert.Equal(new[] { PrimerOn }, Heard(() => { Load(); Step(5); }));
        Assert.Equal(new[] { Emptied }, Heard(() => { rifle.Chamber.EjectRound(Vector3.zero, Vector3.zero, Vector3.zero, false); Step(5); }));
    }

    [Fact]
    public void HoveringARoundNarrowsChambersUntilTheHoverEnds()
    {
        FVRQuickBeltSlot slot = new GameObject("Slot").AddComponent<FVRQuickBeltSlot>();
        FVRFireArmRound cap = new GameObject("Cap").AddComponent<FVRFireArmRound>();
        cap.RoundType = FireArmRoundType.PercussionCap;
        slot.HeldObject = cap;
        // While the free hand hovers a slot holding a percussion cap, only the nipple chamber is
        // offered. When the hover ends, both chambers come back, main chamber first.
        left.CurrentHoveredQuickbeltSlot = slot;
        Step();
        Assert.Equal((FireArmRoundType.PercussionCap, rifle.NippleChamber), (rifle.RoundType, Assert.Single(rifle.FChambers)));
        left.CurrentHoveredQuickbeltSlot = null;
        Step();
        Assert.Equal(FireArmRoundType.Cartridge, rifle.RoundType);
        Assert.Equal(new[] { rifle.Chamber, rifle.NippleChamber }, rifle.FChambers);
    }

    [Fact]
    public void SavedRoundsAndCockedHammerComeBackOnAnotherRifle()
    {
        Load();
        Touchpad(-1f);
        MaynardRifle copy = Rifle();
        // The rounds come back in chamber order, main then nipple, and the cocked hammer comes
        // back through the HammerState flag.
        copy.SetLoadedChambers(rifle.GetChamberRoundList());
        copy.ConfigureFromFlagDic(rifle.GetFlagDic());
        Assert.Equal(new[] { FireArmRoundClass.Ball, FireArmRoundClass.Tracer }, copy.GetChamberRoundList());
        Assert.Equal(FireArmRoundType.PercussionCap, copy.NippleChamber.GetRound().RoundType);
        Assert.Equal("Cocked", copy.GetFlagDic()["HammerState"]);
        MaynardRifle other = Rifle();
        // A lowercase "cocked" is not recognised, so the hammer stays uncocked.
        other.ConfigureFromFlagDic(new Dictionary<string, string> { { "HammerState", "cocked" } });
        Assert.Equal("Uncocked", other.GetFlagDic()["HammerState"]);

        // A live primer beside an empty main chamber comes back on the nipple.
        MaynardRifle primed = Rifle();
        primed.NippleChamber.Autochamber(FireArmRoundClass.Tracer);
        List<FireArmRoundClass> rounds = primed.GetChamberRoundList();
        if (rounds != null) other.SetLoadedChambers(rounds);
        other.ConfigureFromFlagDic(primed.GetFlagDic());
        Assert.False(other.Chamber.IsFull);
        Assert.Equal(FireArmRoundClass.Tracer, other.NippleChamber.GetRound().RoundClass);
    }
}
