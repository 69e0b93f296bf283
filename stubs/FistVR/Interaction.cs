/*
 * Stand-in for the VR game's interaction layer (namespace FistVR): grabbable objects, the two
 * hands with their input, quickbelt slots and the player. The host's part sets the plain fields
 * and calls BeginInteraction for a grab.
 */
using UnityEngine;

namespace FistVR
{
    /// <summary>
    /// BeginInteraction links the hand and the object both ways and clears the trigger-release
    /// flag. After that, each hand's Update calls UpdateInteraction on its current interactable,
    /// which sets the flag once TriggerFloat is zero or below, until EndInteraction unlinks them.
    /// Stabilization comes only from plain fields, and GM holds the movement manager and player
    /// body as statics.
    /// </summary>
    public class FVRInteractiveObject : MonoBehaviour
    {
        public bool IsHeld;
        public FVRViveHand m_hand;
        protected bool m_hasTriggeredUpSinceBegin;

        public virtual void Awake() { }

        protected void Update() { FVRUpdate(); }
        protected void FixedUpdate() { FVRFixedUpdate(); }

        public virtual void FVRUpdate() { }
        public virtual void FVRFixedUpdate() { }

        // HOST: the grab.
        public virtual void BeginInteraction(FVRViveHand hand)
        {
            m_hand = hand;
            IsHeld = true;
            hand.CurrentInteractable = this;
            m_hasTriggeredUpSinceBegin = false;
        }

        public virtual void UpdateInteraction(FVRViveHand hand)
        {
            if (hand.Input.TriggerFloat <= 0f) m_hasTriggeredUpSinceBegin = true;
        }

        public virtual void EndInteraction(FVRViveHand hand)
        {
            m_hand = null;
            IsHeld = false;
            hand.CurrentInteractable = null;
        }
    }

    public class FVRPhysicalObject : FVRInteractiveObject
    {
        public FVRAlternateGrip AltGrip;
        public bool IsAltHeld;
        public bool TwoHandStabilized, ShoulderStabilized;

        public bool IsTwoHandStabilized() { return TwoHandStabilized; }
        public bool IsShoulderStabilized() { return ShoulderStabilized; }
    }

    public class FVRAlternateGrip : FVRInteractiveObject { }

    public class HandInput
    {
        public float TriggerFloat;
        public bool TriggerDown, AXButtonDown, BYButtonDown, BYButtonPressed, TouchpadDown, TouchpadPressed;
        public Vector2 TouchpadAxes;
        public Vector3 VelLinearWorld;
    }

    public class FVRViveHand : MonoBehaviour
    {
        public HandInput Input = new HandInput();
        public bool IsInStreamlinedMode;
        public FVRViveHand OtherHand;
        public Transform PalmTransform;
        public FVRInteractiveObject CurrentInteractable;
        public FVRQuickBeltSlot CurrentHoveredQuickbeltSlot;

        private void Update()
        {
            if (CurrentInteractable != null) CurrentInteractable.UpdateInteraction(this);
        }
    }

    public class FVRQuickBeltSlot : MonoBehaviour
    {
        public FVRPhysicalObject HeldObject;
    }

    public class FVRMovementManager
    {
        public FVRViveHand[] Hands = new FVRViveHand[2];
    }

    public enum FVRSoundEnvironment { None, Indoors, Outdoors }

    public class FVRPlayerBody
    {
        public FVRSoundEnvironment SoundEnvironment;

        public FVRSoundEnvironment GetCurrentSoundEnvironment() { return SoundEnvironment; }
    }

    public static class GM
    {
        public static FVRMovementManager CurrentMovementManager;
        public static FVRPlayerBody CurrentPlayerBody;
    }
}
