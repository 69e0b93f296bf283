/*
 * Stand-in for the VR game's firearm framework (namespace FistVR): firearms, chambers and rounds.
 * Nothing is shot or heard: a firearm keeps its shots and audio events so that they can be read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FistVR
{
    /// <summary>
    /// Firearms here record instead of acting: PlayAudioEvent only appends the event type and Fire
    /// only increments ShotsFired, while smoke, recoil, gunshot audio, SetLoadedChambers and
    /// ConfigureFromFlagDic do nothing, GetChamberRoundList returns null and GetFlagDic returns an
    /// empty map. A chamber holds at most one round: Autochamber puts a new live round in, Fire
    /// spends it once, and EjectRound empties the chamber and moves the round to the given
    /// position.
    /// </summary>
    public enum FireArmRoundType { Cartridge, PercussionCap }

    public enum FireArmRoundClass { Ball, Tracer }

    public enum FirearmAudioEventType { BreachOpen, BreachClose, Prefire, HammerHit }

    public class FVRFireArmRecoilProfile { }

    public class FVRFireArm : FVRPhysicalObject
    {
        public List<FVRFireArmChamber> FChambers = new List<FVRFireArmChamber>();
        public FireArmRoundType RoundType;
        public bool IsBreachOpenForGasOut;

        // READ: the audio events played and the shots fired.
        public readonly List<FirearmAudioEventType> AudioEvents = new List<FirearmAudioEventType>();
        public int ShotsFired;

        public Transform GetMuzzle() { return transform; }

        public void PlayAudioEvent(FirearmAudioEventType eType, float pitchMod) { AudioEvents.Add(eType); }

        public void Fire(FVRFireArmChamber chamber, Transform muzzle, bool doBuckshot, float velocityMult, float rangeOverride) { ShotsFired++; }

        public void FireMuzzleSmoke() { }

        public void Recoil(bool twoHandStabilized, bool foregripStabilized, bool shoulderStabilized, FVRFireArmRecoilProfile overrideprofile, float verticalMult) { }

        public void PlayAudioGunShot(FVRFireArmRound round, FVRSoundEnvironment tailEnvironment, float globalLoudnessMultiplier) { }

        public virtual List<FireArmRoundClass> GetChamberRoundList() { return null; }

        public virtual void SetLoadedChambers(List<FireArmRoundClass> rounds) { }

        public virtual void ConfigureFromFlagDic(Dictionary<string, string> f) { }

        public virtual Dictionary<string, string> GetFlagDic() { return new Dictionary<string, string>(); }
    }

    public class ClosedBoltWeapon : FVRFireArm
    {
        public FVRFireArmChamber Chamber;
    }

    public class FVRFireArmRound : FVRPhysicalObject
    {
        public FireArmRoundType RoundType;
        public FireArmRoundClass RoundClass;
        public bool IsSpent;

        public void Fire() { IsSpent = true; }
    }

    public class FVRFireArmChamber : MonoBehaviour
    {
        public FVRFireArm Firearm;
        public FireArmRoundType RoundType;
        public bool IsManuallyChamberable, IsManuallyExtractable, IsAccessible;
        private FVRFireArmRound round;

        public bool IsFull { get { return round != null; } }
        public bool IsSpent { get { return round != null && round.IsSpent; } }

        public FVRFireArmRound GetRound() { return round; }

        // True when a live round went off.
        public bool Fire()
        {
            if (round == null || round.IsSpent) return false;
            round.Fire();
            return true;
        }

        // Puts a fresh live round of this chamber's type and the given class in.
        public void Autochamber(FireArmRoundClass roundClass)
        {
            round = new GameObject("Round").AddComponent<FVRFireArmRound>();
            round.RoundType = RoundType;
            round.RoundClass = roundClass;
        }

        public FVRFireArmRound EjectRound(Vector3 EjectionPosition, Vector3 EjectionVelocity, Vector3 EjectionAngularVelocity, bool ForceCaseLessEject)
        {
            FVRFireArmRound ejected = round;
            round = null;
            if (ejected != null) ejected.transform.position = EjectionPosition;
            return ejected;
        }
    }
}
