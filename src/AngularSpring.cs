using UnityEngine;

public class AngularSpring : MonoBehaviour
{
	public float frequency = 1.0f;
	public float damping = 0.5f;  // Dampening coefficient, to reduce overall energy
	public bool isLocalAngle = true;
	public float centreAngle = 0.0f;  // Centre angle around which the spring oscillates
	Rigidbody2D _rigidbody;
	
	void Start()
	{
		_rigidbody = GetComponent<Rigidbody2D>();  // Cache the attached Rigidbody2D
	}
	
	/// <summary>
	/// Runs in FixedUpdate so torque and damping step with the physics timestep.
	/// </summary>
	void FixedUpdate()
	{
		// Retrieve the angle of the rigidbody, and map it to the [-180, 180] range.
		float angle;
		if(!isLocalAngle)
			angle = transform.rotation.eulerAngles.z;
		else
			angle = transform.localRotation.eulerAngles.z;
		
		// eulerAngles.z comes back in [0, 360), so wrap it to signed degrees, e.g. 270 becomes
		// -90, before subtracting centreAngle.
		while(angle > 180f)
			angle -= 360f;
		
		while(angle < -180f)
			angle += 360f;
		
		// Find the angle relative to the centre angle
		float CentreRelativeAngle = angle - centreAngle;
		// Apply torque proportional to the difference in angle from the centre angle
		_rigidbody.AddTorque(-CentreRelativeAngle * frequency, ForceMode2D.Force);
		
		// Apply damping, to reduce overall energy
		_rigidbody.angularVelocity -= _rigidbody.angularVelocity * damping * Time.fixedDeltaTime;
	}
}
