/*
 * Turns this object each frame to match the device gyroscope, under a container placed at the
 * origin and then tilted 90° about X.
 */
using UnityEngine;

public class GyroRotateCamera : MonoBehaviour 
{
	public GameObject cameraContainer;
	
	void Start () 
	{
		Input.gyro.enabled = true;
		
		cameraContainer.transform.position = Vector3.zero;
		cameraContainer.transform.rotation = Quaternion.identity;
		
		// The container is reset before parenting, so the camera's offset is taken against an
		// origin frame before the tilt is applied.
		transform.SetParent(cameraContainer.transform);
		
		cameraContainer.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
	}
	
	private void Update() 
	{
		// Negating z and w converts the gyroscope's right-handed attitude into Unity's left-handed
		// frame.
		transform.localRotation = new Quaternion(Input.gyro.attitude.x, Input.gyro.attitude.y, -Input.gyro.attitude.z, -Input.gyro.attitude.w);
	}
}
