/*
 * Checks that CooldownSound counts the shots of a ClosedBoltWeapon and, once a burst reaches the
 * count, plays one clip after the delay on the AudioSource already on the object. A long enough
 * pause restarts the count, a burst finished while a clip waits or plays is dropped, and a missing
 * weapon only logs an error.
 */
using System.IO;
using FistVR;
using UnityEngine;
using Xunit;

public class CooldownSoundTests
{
    readonly ClosedBoltWeapon weapon;
    readonly CooldownSound sound;
    readonly AudioSource source;

    // Three shots a burst, a 0.5 s delay and a 1 s clip; the AudioSource is there already.
    public CooldownSoundTests()
    {
        GameObject go = new GameObject("Gun");
        // Built inactive so the weapon, chamber, AudioSource and settings are all in place when
        // the scripts wake.
        go.SetActive(false);
        weapon = go.AddComponent<ClosedBoltWeapon>();
        weapon.Chamber = new GameObject("Chamber").AddComponent<FVRFireArmChamber>();
        source = go.AddComponent<AudioSource>();
        sound = go.AddComponent<CooldownSound>();
        // 100 samples at 100 Hz in one channel make a one-second clip.
        sound.audioClips = new[] { AudioClip.Create("Hiss", 100, 1, 100, false) };
        sound.volume = 0.7f;
        (sound.minShots, sound.maxShots, sound.minDelay, sound.maxDelay) = (3, 3, 0.5f, 0.5f);
        go.SetActive(true);
        Engine.Step(0.1f);
    }

    void Shots(int count)
    {
        // Each shot spans 0.15 s of engine time: chamber a round, step, fire, then step twice.
        for (int i = 0; i < count; i++)
        {
            weapon.Chamber.Autochamber(FireArmRoundClass.Ball);
            Engine.Step(0.05f);
            weapon.Chamber.Fire();
            Engine.Step(0.05f);
            Engine.Step(0.05f);
        }
    }

    void Wait(float seconds)
    {
        for (float t = 0f; t < seconds; t += 0.1f) Engine.Step(0.1f);
    }

    [Fact]
    public void BurstReachingThresholdPlaysOneClipAfterDelay()
    {
        // The script reuses the existing AudioSource and sets it fully 3D, with no play on awake
        // and logarithmic rolloff.
        Assert.Same(source, weapon.GetComponent<AudioSource>());
        Assert.Equal((1f, false, AudioRolloffMode.Logarithmic), (source.spatialBlend, source.playOnAwake, source.rolloffMode));
        Shots(3);
        // Two 0.05 s steps follow the last Fire, and this is the time at the end of the first of
        // them.
        float thresholdTime = Time.time - 0.05f;
        Assert.Empty(source.Played);
        Wait(0.6f);
        var played = Assert.Single(source.Played);
        Assert.Equal("Hiss", played.clip.name);
        Assert.Equal(0.7f, played.volume);
        Assert.InRange(played.time - thresholdTime, 0.5f, 0.61f);
    }

    [Fact]
    public void PauseOverResetTimeRestartsTheCount()
    {
        Shots(2);
        Wait(2f);
        Shots(2);
        // The one-second wait after the second pair must not restart the count, so the single shot
        // that follows makes three.
        Wait(1f);
        Assert.Empty(source.Played);
        Shots(1);
        Wait(1f);
        Assert.Single(source.Played);
    }

    [Fact]
    public void ThresholdReachedWhileClipPendsOrPlaysIsDropped()
    {
        Shots(3);
        // At 0.7 s the one-second clip, started about 0.5 s after the burst, is still playing, so
        // the next burst is dropped.
        Wait(0.7f);
        Shots(3);
        Wait(1.5f);
        Assert.Single(source.Played);
        Shots(3);
        Wait(0.7f);
        Assert.Equal(2, source.Played.Count);
    }

    [Fact]
    public void MissingWeaponLogsAnErrorAndDoesNothingElse()
    {
        GameObject go = new GameObject("NoGun");
        StringWriter log = new StringWriter();
        TextWriter stderr = System.Console.Error;
        // Console.Error is process-wide, so it is captured for the check and restored in finally.
        System.Console.SetError(log);
        try
        {
            go.AddComponent<CooldownSound>();
            Engine.Step(0.1f);
            Engine.Step(0.1f);
        }
        finally { System.Console.SetError(stderr); }
        Assert.Contains("Weapon reference is missing", log.ToString());
        Assert.Null(go.GetComponent<AudioSource>());
    }
}
