/*
 * Checks that GunStockLace swings its own object's rotation like a hanging lace. Moving the object
 * sideways tilts it, and gravity and damping bring it back. Surfaces on masked layers stop the
 * swing, maxDeviationAngle caps it, and gizmos show it only when asked.
 */
using UnityEngine;
using Xunit;

public class GunStockLaceTests
{
    static readonly Vector3 Down = new Vector3(0f, -1f, 0f);
    readonly GameObject gun = new GameObject("Lace");
    readonly GunStockLace lace;

    public GunStockLaceTests()
    {
        gun.transform.position = new Vector3(0f, 1f, 0f);
        // Turned 90° about y, so forward is +x, the direction the tests move it; the first test
        // checks that this heading is kept.
        gun.transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
        lace = gun.AddComponent<GunStockLace>();
        lace.collisionMask = 1 << 8;
        Engine.Step(0.02f);
    }

    /// <summary>
    /// How far the object's down axis leans from world down, in degrees.
    /// </summary>
    float Angle() { return Vector3.Angle(Down, gun.transform.rotation * Down); }

    // Moves the gun along x at speed m/s; returns the largest angle from rest on the way.
    float Move(float speed, int steps)
    {
        float max = 0f;
        for (int i = 0; i < steps; i++)
        {
            // speed × 0.02 per 0.02 s step makes speed a rate in m/s.
            gun.transform.position = gun.transform.position + new Vector3(speed * 0.02f, 0f, 0f);
            Engine.Step(0.02f);
            max = Mathf.Max(max, Angle());
        }
        return max;
    }

    [Fact]
    public void SwingsWithTheGunThenGravityAndDampingBringItBack()
    {
        Assert.InRange(Move(0.5f, 30), 10f, 40f);
        lace.damping = 5f;
        Move(0f, 200);
        // After 200 damped steps (4 s) at rest, the next 80 stay within 5° of hanging straight.
        Assert.InRange(Move(0f, 80), 0f, 5f);
        Vector3 forward = gun.transform.forward;
        Assert.Equal(1f, forward.x, 3);
    }

    [Fact]
    public void TiltedStartStaysAtItsTiltOnTheFirstStep()
    {
        Quaternion tilt = Quaternion.Euler(new Vector3(30f, 0f, 0f));
        GameObject tilted = new GameObject("TiltedLace");
        tilted.transform.rotation = tilt;
        tilted.AddComponent<GunStockLace>();
        Engine.Step(0.02f);
        Engine.Step(0.02f);
        // The first steps keep a 30° starting tilt rather than snapping it to vertical.
        Assert.InRange(Vector3.Angle(tilt * Down, tilted.transform.rotation * Down), 0f, 2f);
        tilted.SetActive(false);
    }

    [Fact]
    public void SurfaceInMaskStopsTheSwingAndTheAngleNeverPassesTheMaximum()
    {
        lace.maxDeviationAngle = 60f;
        GameObject wall = new GameObject("Wall") { layer = 8 };
        // The sphere's surface lies 0.3 m from the pivot along -z, so a half-metre lace (the gizmo
        // test shows that length) meets it near asin(0.6) ≈ 37°.
        wall.transform.position = new Vector3(0f, 1f, -100.3f);
        wall.AddComponent<SphereCollider>().radius = 100f;
        Assert.InRange(Move(1.5f, 40), 30f, 38f);
        // On layer 9 the wall is outside the mask, so the swing runs up to the 60° cap.
        wall.layer = 9;
        Assert.Equal(60f, Move(1.5f, 40), 2);
        wall.SetActive(false);
    }

    [Fact]
    public void GizmosDrawLaceAndTipOnlyWhenShown()
    {
        // Gizmos keeps its records in shared lists, so they are cleared first.
        Gizmos.Lines.Clear();
        Gizmos.WireSpheres.Clear();
        gun.SendMessage("OnDrawGizmos");
        Assert.Empty(Gizmos.Lines);
        lace.showGizmos = true;
        gun.SendMessage("OnDrawGizmos");
        var line = Assert.Single(Gizmos.Lines);
        var tip = Assert.Single(Gizmos.WireSpheres);
        Assert.Equal((Color.yellow, 1f, 0.5f), (line.color, line.from.y, line.to.y));
        Assert.Equal((Color.red, 0.5f, 0.02f), (tip.color, tip.center.y, tip.radius));
    }
}
