/*
 * Shakes the element sideways: Shake() sets the intensity, and Update jitters the x position
 * around the start point, decaying it each game second until it restores that point.
 */
using UnityEngine;

public class MenuLevelButtonShake : MonoBehaviour
{
	Vector3 originPosition;
	Quaternion originRotation;
	public float shake_decay = 16.0f;
	public float shake_intensity = 5.3f;
	
	float temp_shake_intensity;
	
	void Start ()
	{
		originPosition = transform.localPosition;
	}
	
	void Update ()
	{
		float deltaTime = TimeEx.GameDeltaTime;
		if(temp_shake_intensity > 0)
		{
			Vector3 offset = Random.insideUnitSphere * temp_shake_intensity * 3;
			offset.Scale(new Vector3(1, 0, 0));
			transform.localPosition = originPosition +  offset;
			// With the defaults, 5.3 / 16 gives a shake of about a third of a second.
			temp_shake_intensity -= shake_decay * deltaTime;	
			if (temp_shake_intensity <= 0)
			{
				transform.localPosition = originPosition;
			}
		}
	}
	
	public void Shake()
	{
		temp_shake_intensity = shake_intensity;
	}
}
