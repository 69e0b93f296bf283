using UnityEngine;

/// <summary>
/// Pendulum controller for a hanging lace: it swings when the gun moves, gravity pulls it back
/// toward its resting direction and damping slowly takes the energy out of the swing.
/// Surfaces in the collision mask and a maximum angle from rest limit how far it can swing.
/// </summary>
public class GunStockLace : MonoBehaviour
{
	public                             float           length             = 0.5f;   // wire length in metres
	public                             float           gravity            = 9.81f; // downward pull
	public                             float           damping            = 0.05f; // air resistance / energy loss
	public                             float           maxDeviationAngle  = 45f;   // max swing from resting orientation
	public                             LayerMask       collisionMask;              // surfaces the wire can't pass through

	public bool showGizmos = false;

	// Private state
	private Vector3    pendulumDirection; // current direction the wire hangs (the "end" of the pendulum)
	private Vector3    angularVelocity; // current angular velocity in world space (rad/s per axis)
	private Quaternion baseRotation; // orientation at start, the swing is applied on top of it
	private Vector3    restDirection; // resting direction, reference for the max swing angle
	private Vector3    previousPosition;

	void Start()
	{
		baseRotation       = transform.rotation;
		restDirection      = baseRotation * -Vector3.up;
		pendulumDirection  = restDirection;
		previousPosition   = transform.position;
	}

	void FixedUpdate()
	{
		Vector3 gunDelta = transform.position - previousPosition;
		previousPosition = transform.position;

		float dt = Time.fixedDeltaTime;

		// Gravity torque is the cross product of the hanging direction with world down, so it is
		// zero when the lace hangs straight down and largest when it lies horizontal; dividing by
		// length makes a longer lace swing slower.
		Vector3 gravityTorque = Vector3.Cross(pendulumDirection.normalized, -Vector3.up) * gravity / length;
		// Gun displacement is turned into a velocity-like push; for example 0.01 m moved in a 0.02
		// s step gives 0.01 * 10 / 0.02 = 5 per axis. This is added straight to angular velocity,
		// so linear and angular units are mixed by design.
		Vector3 motionForce   = gunDelta * 10f / dt;

		angularVelocity += (gravityTorque + motionForce) * dt;
		// Clamp01 stops a large damping * dt from flipping the sign of the velocity; with damping
		// 0.05 and dt 0.02 about 0.1% of the speed is lost each step.
		angularVelocity *= Mathf.Clamp01(1f - damping * dt);

		// Angular velocity is in rad/s, and Quaternion.Euler takes degrees, hence the Rad2Deg
		// conversion.
		Quaternion deltaRot = Quaternion.Euler(angularVelocity * dt * Mathf.Rad2Deg);
		pendulumDirection   = deltaRot * pendulumDirection;

		// Collision runs before the angle clamp, so the max-angle limit has the final say on the
		// direction.
		HandleCollisionLimits();
		ClampToMaxAngle();

		// The swing is applied as a rotation from the rest direction to the current direction on top
		// of the start orientation, so the lace keeps its original twist.
		transform.rotation = Quaternion.FromToRotation(restDirection, pendulumDirection) * baseRotation;
	}

	private void HandleCollisionLimits()
	{
		// The ray is only as long as the lace, so only surfaces the lace tip could reach push it
		// back.
		if (Physics.Raycast(transform.position, pendulumDirection, out RaycastHit hit, length, collisionMask))
		{
			Vector3 surfaceNormal = hit.normal;
			Vector3 projected     = Vector3.ProjectOnPlane(pendulumDirection, surfaceNormal).normalized;

			float angleDelta = Vector3.Angle(pendulumDirection, projected);
			// Turning by the full angle puts the direction flat along the surface; the velocity
			// component along the normal is then removed so it does not keep pushing into it.
			pendulumDirection = Vector3.RotateTowards(pendulumDirection, projected, angleDelta * Mathf.Deg2Rad, 0f);

			angularVelocity = Vector3.ProjectOnPlane(angularVelocity, surfaceNormal);
		}
	}

	private void ClampToMaxAngle()
	{
		float angleFromRest = Vector3.Angle(restDirection, pendulumDirection);

		if (angleFromRest > maxDeviationAngle)
		{
			pendulumDirection = Vector3.RotateTowards(restDirection, pendulumDirection, maxDeviationAngle * Mathf.Deg2Rad, 0f);
			// Halving the velocity at the limit keeps the lace from pinning against the edge of
			// its allowed cone.
			angularVelocity  *= 0.5f;
		}
	}

	private void OnDrawGizmos()
	{
		if (!showGizmos)
			return;

		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position, transform.position + pendulumDirection * length);

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position + pendulumDirection * length, 0.02f);
	}
}
