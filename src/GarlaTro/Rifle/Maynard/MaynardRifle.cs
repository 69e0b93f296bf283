using UnityEngine;
using FistVR;
using System.Collections.Generic;

namespace GarlaTro.Rifle.Maynard
{
/// <summary>
/// Maynard Rifle - Breech loading percussion rifle.
/// 
/// The lever tips the barrel down to expose the cartridge chamber. The hammer strikes a
/// primer on the nipple chamber, and only a live primer sets off the main cartridge.
/// </summary>
public class MaynardRifle : FVRFireArm {
	[Header("Cartridge Chamber")]
	public FVRFireArmChamber Chamber;

	[Header("Lever / Breech")]
	[Tooltip("Support-hand grip point used to rack the lever open/closed, same as LeverShotgun's ForeGrip.")]
	public FVRAlternateGrip ForeGrip;
	public Transform Lever;
	[Tooltip("x = fully open, y = fully closed (0).")]
	public Vector2 LeverAngleRange = new Vector2(-68f, 0f);
	[Header("Lever Feel Tuning")]
	[Tooltip("Degrees of tolerance for when the lever's current rotation counts as fully open or fully closed.")]
	public float LeverPositionTolerance = 1f;
	[Tooltip("How far apart (in meters) the player's hands need to move to fully cycle the lever from closed to open.")]
	public float RackingDistanceForFullPull = 0.04f;
	[Tooltip("Fraction (0-1) of Racking Distance For Full Pull the hands must move before the lever starts rotating at all.")]
	[Range(0f, 1f)] public float RackingDeadzoneFraction = 0.125f;
	[Tooltip("Fraction (0-1) of Racking Distance For Full Pull after which the lever snaps the rest of the way.")]
	[Range(0f, 1f)] public float RackingSnapFraction = 0.875f;
	[Tooltip("Seconds for the lever to swing fully open<->closed. Fixed duration rather than a fixed degrees/sec speed, so a wider LeverAngleRange doesn't slow the swing down.")]
	public float LeverSwingDuration = .12f;

	[Header("Barrel Cant (breech exposure)")]
	[Tooltip("Barrel pivots on this transform; canted downward when the lever is open to expose the chamber.")]
	public Transform Barrel;
	[Tooltip("Degrees the barrel tips down at full lever-open. Simple angle, tune by eye.")]
	public float BarrelCantAngle = 25f;

	[Header("Lever Link (connecting link between lever and barrel)")]
	[Tooltip("The link/bar that visually bridges the lever and the barrel underlug, rotating in tandem with both as the lever is worked.")]
	public Transform LeverLink;
	[Tooltip("x = fully open (lever open / barrel canted), y = fully closed (0). Tune by eye alongside BarrelCantAngle.")]
	public Vector2 LeverLinkAngleRange = new Vector2(-25f, 0f);

	[Header("Hammer")]
	public Transform Hammer;
	public Vector2 HammerRots;

	[Header("Hammer Swipe-Cock (support hand thumbs the hammer back)")]
	public bool UseHammerSwipeToCock = true;
	public float HammerSwipeDistance = 0.15f;
	public float HammerSwipeAngle = 60f;
	public float HammerSwipeVelocity = 1f;

	[Header("Trigger")]
	public Transform Trigger;
	public Vector2 TriggerRots;

	[Header("Percussion Nipple Chamber")]
	public FVRFireArmChamber NippleChamber;
	public ParticleSystem PrimerSparks;

	[Header("Primer Flick-Eject (support hand knocks a spent cap off the nipple)")]
	public bool UsePrimerFlickEject = true;
	public float PrimerFlickDistance = 0.1f;
	public float PrimerFlickVelocity = 1f;
	[Tooltip("Blocks flick for this long after the hammer swipe-cocks, so the same swipe that pulls the hammer back can't also register as flicking the cap off in the same motion.")]
	public float PrimerFlickCooldownAfterCock = 0.25f;

	[Header("Debug")]
	[Tooltip("Bypasses the primer requirement so chamber/firing can be tested before the percussion cap system is built. Disable before shipping.")]
	public bool DebugSkipPrimer = false;

	// Behavior notes:
	// - Rounds can only be chambered when the lever is OPEN (barrel tips down, exposing the breech).
	// - With no live primer on the nipple chamber, the hammer drops without a shot.
	// - Hammer can never drop while the lever is open.
	// - The nipple chamber is only reachable while the hammer is cocked.
	// - DEBUG: set DebugSkipPrimer = true (inspector) to bypass the primer requirement so
	//   the flow can be tested before the percussion cap system is built.
	// - Hammer is knucklehead-proof: cock only when not cocked, decock only when cocked.
	private HammerState m_hammerState;

	private bool m_isLeverClosed = true;
	private float m_triggerVal;
	private float m_curLeverRot;
	private float m_tarLeverRot;
	private float m_rackingDisplacement;
	private float m_curDistanceBetweenGrips = 1f;
	private float m_lastDistanceBetweenGrips = -1f;
	private List<FVRFireArmChamber> m_allChambers = new List<FVRFireArmChamber>();
	private bool m_nippleWasFull = false;
	private bool m_chamberWasFull = false;
	private float m_hammerCockedAtTime = -999f;

	private bool m_isFilteringChambers = false;
	private FireArmRoundType? m_lastFilteredType = null;
	private FireArmRoundType m_savedRoundType;

	public override void Awake() {
		base.Awake();
		// Both chambers go into FChambers; m_allChambers keeps the full list so hover-filtering
		// can later remove and restore entries.
		FChambers.Add(Chamber);
		FChambers.Add(NippleChamber);
		m_allChambers.Clear();
		m_allChambers.AddRange(FChambers);
		Chamber.IsManuallyChamberable = true;
		Chamber.IsManuallyExtractable = true;
		NippleChamber.IsManuallyChamberable = true;
		NippleChamber.IsManuallyExtractable = true;
		// Only the main chamber gets its Firearm set here.
		Chamber.Firearm = this;
		m_hammerState = HammerState.Uncocked;
		if (Hammer != null)
			Hammer.localEulerAngles = new Vector3(HammerRots.x, 0.0f, 0.0f);
		// The lever starts fully closed (y of the range), matching m_isLeverClosed = true.
		m_curLeverRot = LeverAngleRange.y;
		m_tarLeverRot = LeverAngleRange.y;
		if (Lever != null)
			Lever.localEulerAngles = new Vector3(m_curLeverRot, 0.0f, 0.0f);
		if (Barrel != null)
			Barrel.localEulerAngles = Vector3.zero;
		if (LeverLink != null)
			LeverLink.localEulerAngles = new Vector3(LeverLinkAngleRange.y, 0.0f, 0.0f);
	}

	public override void EndInteraction(FVRViveHand hand) {
		base.EndInteraction(hand);
		m_triggerVal = 0.0f;
		if (Trigger != null)
			Trigger.localEulerAngles = new Vector3(TriggerRots.x, 0.0f, 0.0f);
	}

	public override void UpdateInteraction(FVRViveHand hand) {
		base.UpdateInteraction(hand);
		this.UpdateLever();
		this.m_triggerVal = hand.Input.TriggerFloat;
		if (this.Trigger != null)
			this.Trigger.localEulerAngles = new Vector3(Mathf.Lerp(this.TriggerRots.x, this.TriggerRots.y, this.m_triggerVal), 0.0f, 0.0f);
		// The hammer only drops with the lever closed, the hammer cocked, and the trigger released
		// at least once since the grab, so the grip press that picks the gun up cannot fire it.
		if (this.m_isLeverClosed && this.m_hammerState == HammerState.Cocked && !this.IsAltHeld && hand.Input.TriggerDown && this.m_hasTriggeredUpSinceBegin)
			this.DropHammer();
		// Hammer cock/decock and lever buttons
		this.HandleCockButtonInput(hand);
		// Hammer swipe-cock by the support hand
		this.HandleHammerSwipeCock(hand);
		// Primer flick-eject by the support hand
		this.HandlePrimerFlickEject(hand);
	}

	public override void FVRFixedUpdate() {
		base.FVRFixedUpdate();
		// Speed is range divided by duration; with -68..0 and 0.12 s it is about 567 degrees per
		// second. Max with 0.001 keeps a zero duration from dividing by zero.
		float leverSpeed = Mathf.Abs(LeverAngleRange.x - LeverAngleRange.y) / Mathf.Max(LeverSwingDuration, 0.001f);
		this.m_curLeverRot = Mathf.MoveTowards(this.m_curLeverRot, this.m_tarLeverRot, leverSpeed * Time.deltaTime);
		if (this.Lever != null)
			this.Lever.localEulerAngles = new Vector3(this.m_curLeverRot, 0.0f, 0.0f);

		// Barrel cant + underlug link track lever position using the same interpolation arg.
		float t = Mathf.InverseLerp(LeverAngleRange.y, LeverAngleRange.x, this.m_curLeverRot);
		if (Barrel != null)
			Barrel.localEulerAngles = new Vector3(Mathf.Lerp(0.0f, BarrelCantAngle, t), 0.0f, 0.0f);
		if (LeverLink != null)
			LeverLink.localEulerAngles = new Vector3(Mathf.Lerp(LeverLinkAngleRange.y, LeverLinkAngleRange.x, t), 0.0f, 0.0f);

		if (this.NippleChamber != null)
			this.NippleChamber.IsAccessible = this.m_hammerState == HammerState.Cocked;
		// Event 52: the NIPPLE chamber goes from empty to loaded.
		// Event 53: the MAIN chamber goes from loaded to empty.
		// Both only play on the state change, not every fixed frame.
		bool nippleFull = this.NippleChamber != null && this.NippleChamber.IsFull;
		// Edge detection: the previous state is updated every step, so each sound plays once per
		// transition.
		bool playNipplePrimed = nippleFull && !m_nippleWasFull;
		m_nippleWasFull = nippleFull;
		if (playNipplePrimed)
			this.PlayAudioEvent((FirearmAudioEventType)52, 1f);

		bool chamberFull = this.Chamber != null && this.Chamber.IsFull;
		bool playChamberEmptied = !chamberFull && m_chamberWasFull;
		m_chamberWasFull = chamberFull;
		if (playChamberEmptied)
			this.PlayAudioEvent((FirearmAudioEventType)53, 1f);
	}

	public override void FVRUpdate()
	{
		base.FVRUpdate();
		CheckQuickBeltSlotsForAmmo();
	}

	/// <summary>
	/// When the other hand hovers a quickbelt slot holding a round, the gun's round type and
	/// chamber list are narrowed to chambers of that type, so the round goes to the matching
	/// chamber (cartridge or primer).
	/// </summary>
	private void CheckQuickBeltSlotsForAmmo()
	{
		// Get which hand has this gun
		FVRViveHand currentHandHoldingGun = null;
		foreach (FVRViveHand h in GM.CurrentMovementManager.Hands)
		{
			if (h.CurrentInteractable == this)
			{
				currentHandHoldingGun = h;
				break;
			}
		}

		// Nothing is done when no hand holds the gun, so any filter stays in place until the gun
		// is held again.
		if (currentHandHoldingGun == null) return;

		// Get the opposite hand
		FVRViveHand otherHand = (currentHandHoldingGun == GM.CurrentMovementManager.Hands[0]) 
			? GM.CurrentMovementManager.Hands[1] 
			: GM.CurrentMovementManager.Hands[0];

		// Check if the other hand is hovering a quickbelt slot with a round
		if (otherHand.CurrentHoveredQuickbeltSlot != null && 
			otherHand.CurrentHoveredQuickbeltSlot.HeldObject is FVRFireArmRound round)
		{
			// If not already filtering to this round type, filter now
			if (!m_isFilteringChambers || m_lastFilteredType != round.RoundType)
			{
				FilterChambersForRoundType(round.RoundType);
			}
		}
		else
		{
			// Not hovering a round, restore if we were filtering
			if (m_isFilteringChambers)
			{
				RestoreAllChambers();
			}
		}
	}

	private void FilterChambersForRoundType(FireArmRoundType roundType)
	{
		// Save original round type
		if (!m_isFilteringChambers)
			m_savedRoundType = this.RoundType;

		m_isFilteringChambers = true;
		m_lastFilteredType = roundType;
		
		// Change firearm's round type to the hovered one
		this.RoundType = roundType;
		
		// Clear FChambers and rebuild with only matching chambers
		FChambers.Clear();
		foreach (FVRFireArmChamber chamber in m_allChambers)
		{
			if (chamber.RoundType == roundType)
			{
				FChambers.Add(chamber);
			}
		}
	}

	private void RestoreAllChambers()
	{
		// Restore original round type
		this.RoundType = m_savedRoundType;
		
		m_isFilteringChambers = false;
		m_lastFilteredType = null;
		
		// Rebuild FChambers with all original chambers
		FChambers.Clear();
		FChambers.AddRange(m_allChambers);
	}

	private void UpdateLever() {
		if (!this.IsAltHeld && this.ForeGrip != null && this.ForeGrip.m_hand != null) {
			// Racking is driven by how the distance between the two palms changes. Pulling the
			// hands together gives positive displacement, which opens the lever.
			this.m_curDistanceBetweenGrips = Vector3.Distance(this.m_hand.PalmTransform.position, this.ForeGrip.m_hand.PalmTransform.position);
			// A negative stored distance marks the first frame of a two-hand grip; seeding it
			// gives zero displacement so the lever does not jump.
			if (this.m_lastDistanceBetweenGrips < 0.0f)
				this.m_lastDistanceBetweenGrips = this.m_curDistanceBetweenGrips;
			Vector3 relativeVelocity = this.m_hand.Input.VelLinearWorld - this.ForeGrip.m_hand.Input.VelLinearWorld;
			// Each frame's displacement is limited to twice the distance the relative hand speed
			// could cover, which filters out tracking jumps.
			float max = relativeVelocity.magnitude * Time.deltaTime * 2f;
			float displacement = Mathf.Clamp(this.m_lastDistanceBetweenGrips - this.m_curDistanceBetweenGrips, -max, max);
			if (this.Chamber != null && this.Chamber.IsFull && !this.Chamber.IsSpent) {
				// With a live round chambered, opening the lever (displacement > 0)
				// requires holding the touchpad / BY button.
				bool holdingOpenButton = !this.m_hand.IsInStreamlinedMode ? this.m_hand.Input.TouchpadPressed : this.m_hand.Input.BYButtonPressed;
				// Only opening is blocked with a live round chambered; closing still works without
				// the button.
				if (displacement > 0.0f && !holdingOpenButton)
					displacement = 0.0f;
			}
			this.m_rackingDisplacement += displacement;
			this.m_rackingDisplacement = Mathf.Clamp(this.m_rackingDisplacement, 0.0f, this.RackingDistanceForFullPull);
			// With defaults of 0.04 m, 0.125 and 0.875, moves under 0.005 m are ignored and
			// anything past 0.035 m snaps fully open.
			if ((double)this.m_rackingDisplacement < (double)this.RackingDeadzoneFraction * (double)this.RackingDistanceForFullPull)
				this.m_rackingDisplacement = 0.0f;
			if ((double)this.m_rackingDisplacement > (double)this.RackingSnapFraction * (double)this.RackingDistanceForFullPull)
				this.m_rackingDisplacement = this.RackingDistanceForFullPull;
			this.m_tarLeverRot = Mathf.Lerp(this.LeverAngleRange.y, this.LeverAngleRange.x, this.m_rackingDisplacement / this.RackingDistanceForFullPull);
			this.m_lastDistanceBetweenGrips = this.m_curDistanceBetweenGrips;
		} else {
			// Resetting the stored distance makes the next grip start from a new baseline.
			this.m_lastDistanceBetweenGrips = -1f;
		}
		bool wasLeverClosed = this.m_isLeverClosed;
		// Closed is judged from the animated rotation, not the target, so the chamber stays shut
		// until the lever has actually moved away from closed.
		this.m_isLeverClosed = Mathf.Abs(this.m_curLeverRot - this.LeverAngleRange.y) < this.LeverPositionTolerance;
		// Close plays when the lever reaches the closed position; open plays as soon as it leaves it.
		if (this.m_isLeverClosed != wasLeverClosed)
			this.PlayAudioEvent(this.m_isLeverClosed ? FirearmAudioEventType.BreachClose : FirearmAudioEventType.BreachOpen, 1f);
		// Chamber access follows the lever, so rounds can only be loaded or removed with the lever
		// open.
		this.Chamber.IsAccessible = !this.m_isLeverClosed;
		// Gas venting counts only while the breech is open and empty.
		this.IsBreachOpenForGasOut = !this.m_isLeverClosed && !this.Chamber.IsFull;
	}

	private void HandleCockButtonInput(FVRViveHand hand) {
		if (hand.IsInStreamlinedMode) {
			if (hand.Input.AXButtonDown)
				this.HandleDownwardAction();
			if (hand.Input.BYButtonDown)
				this.HandleUpwardAction();
		} else if (hand.Input.TouchpadDown) {
			if (hand.Input.TouchpadAxes.y > 0.0f)
				this.HandleUpwardAction();
			else
				this.HandleDownwardAction();
		}
	}

	private void HandleDownwardAction() {
		// Down cocks an uncocked hammer first; only a cocked hammer lets the same input open the
		// lever, and only while the lever is closed.
		if (this.m_hammerState == HammerState.Uncocked) {
			this.CockHammer();
		} else if (this.m_isLeverClosed) {
			// Hammer already cocked: swing the lever fully open.
			this.m_rackingDisplacement = this.RackingDistanceForFullPull;
			this.m_tarLeverRot = this.LeverAngleRange.x;
		}
	}

	private void HandleUpwardAction() {
		// Up closes an open lever before anything else; decocking happens only with the lever
		// closed.
		if (!this.m_isLeverClosed) {
			this.m_rackingDisplacement = 0.0f;
			this.m_tarLeverRot = this.LeverAngleRange.y;
		} else
			this.DecockHammer();
	}

	// Support hand gives the hammer a quick swipe backward to cock it.
	private void HandleHammerSwipeCock(FVRViveHand hand) {
		if (!UseHammerSwipeToCock || Hammer == null)
			return;
		if (m_hammerState == HammerState.Cocked)
			return; // already cocked, nothing to do
		if (!this.IsHeld || hand.OtherHand == null)
			return;
		// Swiping is skipped while the support hand is holding the gun, so steadying it cannot
		// cock the hammer.
		if (this.AltGrip != null || this.IsTwoHandStabilized())
			return;
		FVRViveHand supportHand = hand.OtherHand;
		Vector3 velocity = supportHand.Input.VelLinearWorld;
		float distance = Vector3.Distance(supportHand.PalmTransform.position, Hammer.position);
		if (distance > HammerSwipeDistance || !(velocity.magnitude > HammerSwipeVelocity))
			return;
		// The swipe must move backward along the gun within HammerSwipeAngle of -forward.
		if (Vector3.Angle(velocity, -this.transform.forward) < HammerSwipeAngle) {
			this.CockHammer();
		}
	}

	// Support hand knocks a spent cap off the nipple chamber.
	private void HandlePrimerFlickEject(FVRViveHand hand) {
		if (!UsePrimerFlickEject || NippleChamber == null)
			return;
		// Only a spent cap can be flicked off; a live primer stays on the nipple.
		if (!NippleChamber.IsFull || !NippleChamber.IsSpent)
			return;
		if (!NippleChamber.IsAccessible) // nipple is only reachable with the hammer cocked
			return;
		// m_hammerCockedAtTime starts at -999, so the cooldown never blocks before the first cock.
		if (Time.time - m_hammerCockedAtTime < PrimerFlickCooldownAfterCock)
			return; // still recovering from a hammer swipe-cock, don't count that motion as a flick
		if (!this.IsHeld || hand.OtherHand == null)
			return;
		if (this.AltGrip != null || this.IsTwoHandStabilized())
			return;
		this.TryFlickWithHand(hand.OtherHand);
	}

	private void TryFlickWithHand(FVRViveHand h) {
		Vector3 velocity = h.Input.VelLinearWorld;
		float distance = Vector3.Distance(h.PalmTransform.position, this.NippleChamber.transform.position);
		if (distance > this.PrimerFlickDistance || !(velocity.magnitude > this.PrimerFlickVelocity))
			return;
		// The cap leaves with the hand's velocity, so it flies off in the direction of the flick.
		this.NippleChamber.EjectRound(this.NippleChamber.transform.position, velocity, Vector3.zero, false);
		this.PlayAudioEvent((FirearmAudioEventType)50, 1f);
	}

	private void CockHammer() {
		if (this.m_hammerState == HammerState.Cocked)
			return;
		this.m_hammerState = HammerState.Cocked;
		m_hammerCockedAtTime = Time.time;
		if (this.Hammer != null)
			this.Hammer.localEulerAngles = new Vector3(this.HammerRots.y, 0.0f, 0.0f);
		this.PlayAudioEvent(FirearmAudioEventType.Prefire, 1f);
	}

	private void DecockHammer() {
		if (this.m_hammerState == HammerState.Uncocked)
			return;
		this.m_hammerState = HammerState.Uncocked;
		if (this.Hammer != null)
			this.Hammer.localEulerAngles = new Vector3(this.HammerRots.x, 0.0f, 0.0f);
		this.PlayAudioEvent(FirearmAudioEventType.HammerHit, 1f);
	}

	private void DropHammer() {
		// Unlike DecockHammer, this does not check the state first; the caller already requires a
		// cocked hammer.
		this.m_hammerState = HammerState.Uncocked;
		if (this.Hammer != null)
			this.Hammer.localEulerAngles = new Vector3(this.HammerRots.x, 0.0f, 0.0f);
		this.PlayAudioEvent(FirearmAudioEventType.HammerHit, 1f);
		if (!this.DebugSkipPrimer) {
			// The primer on the nipple is what ignites the powder: the strike only goes
			// off on a live primer, never on an empty or spent one.
			if (this.NippleChamber == null || !this.NippleChamber.IsFull || this.NippleChamber.IsSpent)
				return;
			// Struck primer goes off with its spark; a loaded main chamber adds its own sound.
			this.NippleChamber.Fire();
			FVRFireArmRound round = this.NippleChamber.GetRound();
			if (round != null)
				round.Fire();
			if (this.PrimerSparks != null)
				this.PrimerSparks.Emit(12);
			if (this.Chamber != null && this.Chamber.IsFull && !this.Chamber.IsSpent)
				this.PlayAudioEvent((FirearmAudioEventType)51, 1f);
		}
		// The main chamber's cartridge fires when it holds an unfired round, right after the
		// primer went off or, with DebugSkipPrimer on, right after the hammer drop.
		if (this.Chamber != null && this.Chamber.IsFull && !this.Chamber.IsSpent)
			this.Fire();
	}

	private void Fire() {
		if (!this.Chamber.Fire())
			return;
		// Chamber.Fire returns false when nothing live is chambered, and then no shot, recoil or
		// smoke happens.
		this.Fire(this.Chamber, this.GetMuzzle(), true, 1f, -1f);
		this.FireMuzzleSmoke();
		this.Recoil(this.IsTwoHandStabilized(), this.AltGrip != null, this.IsShoulderStabilized(), null, 1f);
		this.PlayAudioGunShot(this.Chamber.GetRound(), GM.CurrentPlayerBody.GetCurrentSoundEnvironment(), 1f);
	}

	public override List<FireArmRoundClass> GetChamberRoundList() {
		List<FireArmRoundClass> roundClassList = new List<FireArmRoundClass>();
		if (this.Chamber != null && this.Chamber.IsFull && !this.Chamber.IsSpent)
			roundClassList.Add(this.Chamber.GetRound().RoundClass);
		// A live primer on the nipple is saved alongside the main cartridge; without one it is saved
		// in the flags instead (see GetFlagDic), so that it does not restore into the main chamber.
		if (roundClassList.Count > 0 && this.NippleChamber != null && this.NippleChamber.IsFull && !this.NippleChamber.IsSpent)
			roundClassList.Add(this.NippleChamber.GetRound().RoundClass);
		// An empty list is returned as null.
		return roundClassList.Count <= 0 ? null : roundClassList;
	}

	/// <summary>
	/// The order must match GetChamberRoundList: index 0 is the main cartridge, index 1 the primer.
	/// A live primer with no live cartridge comes back through ConfigureFromFlagDic.
	/// </summary>
	public override void SetLoadedChambers(List<FireArmRoundClass> rounds) {
		if (rounds.Count > 0)
			this.Chamber.Autochamber(rounds[0]);
		if (rounds.Count > 1)
			this.NippleChamber.Autochamber(rounds[1]);
	}

	public override void ConfigureFromFlagDic(Dictionary<string, string> f) {
		string str;
		// Any value other than "Cocked", or a missing key, leaves the hammer as it was.
		if (f.TryGetValue("HammerState", out str) && str == "Cocked")
			this.ConfigureHammerState();
		if (f.TryGetValue("Primer", out str))
			this.NippleChamber.Autochamber((FireArmRoundClass)System.Enum.Parse(typeof(FireArmRoundClass), str));
		base.ConfigureFromFlagDic(f);
	}

	public override Dictionary<string, string> GetFlagDic() {
		Dictionary<string, string> flagDic = base.GetFlagDic();
		flagDic.Add("HammerState", this.m_hammerState != HammerState.Cocked ? "Uncocked" : "Cocked");
		// A live primer that GetChamberRoundList left out, as no live cartridge is beside it.
		if (this.GetChamberRoundList() == null && this.NippleChamber != null && this.NippleChamber.IsFull && !this.NippleChamber.IsSpent)
			flagDic.Add("Primer", this.NippleChamber.GetRound().RoundClass.ToString());
		return flagDic;
	}

	/// <summary>
	/// Sets the state and pose directly with no sound and no cock timestamp, so a restored gun does
	/// not click or start the flick cooldown.
	/// </summary>
	private void ConfigureHammerState() {
		this.m_hammerState = HammerState.Cocked;
		if (this.Hammer != null)
			this.Hammer.localEulerAngles = new Vector3(this.HammerRots.y, 0.0f, 0.0f);
	}

	private enum HammerState {
		Uncocked,
		Cocked,
	}
}
}
