using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WebcamCamera : MonoBehaviour 
{
	public Camera backgroundCamera;
	WebCamTexture cam;
	public RawImage background;
	public AspectRatioFitter fit;
	/// <summary>
	/// Requests a camera resolution of 80% of the screen: 1080x1920 gives 864x1536.
	/// </summary>
	float scale = 0.8f;
	Utils.voidMethod releaseCamera;

	private void Awake()
	{
		// Releases the camera when the AR stage takes over, or when this object is destroyed.
		Utils.OnGPSTargetCloseEvent += releaseCamera = () => 
		{
			if(cam) 
			{
				cam.Stop();
				Destroy(cam);
			}
		};
		
	}

	void OnDestroy()
	{
		Utils.OnGPSTargetCloseEvent -= releaseCamera;
		releaseCamera();
	}

	void Start () 
	{
		// Uses the first rear-facing device found.
		for(int i = 0; i < WebCamTexture.devices.Length; i++) 
		{
			if (!WebCamTexture.devices[i].isFrontFacing)
			{
				cam = new WebCamTexture(WebCamTexture.devices[i].name, (int)(Screen.width * scale), (int)(Screen.height * scale));
                break;
			}
		}
		// If no rear camera exists, cam stays null and no background is shown.
		if(!cam) return;
		cam.Play();
		background.texture = cam;
	}

	private void Update() 
	{
		if(Utils.isGPSTargetCloseEventCalled || !cam) return;
		float ratio = (float)cam.width / cam.height;
		fit.aspectRatio = ratio;

		// Flips vertically when the feed is mirrored, and rotates against videoRotationAngle to
		// keep it upright.
		float scaleY = cam.videoVerticallyMirrored ? -1f : 1f;
		background.rectTransform.localScale = new Vector3(1f, scaleY, 1f);

		int orient = -cam.videoRotationAngle;
		background.rectTransform.localEulerAngles = new Vector3(0,0,orient);
	}
}
