using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; 

/// <summary>
/// Single scene-level instance; a second copy leaves the static reference unchanged.
/// </summary>
public class CaptureManager : MonoBehaviour
{
    private static CaptureManager instance = null;
    public static CaptureManager Instance
    {
        get
        {
            return instance;
        }
    }

	[Header("UI")]
	public CameraUIControl camUIControl;

	Coroutine captureRoutine = null;
	public string captureImageFileName = "Showcase";
	public string captureImageFileFolderName = "Quavilor";
	string captureFormat = "png";

	void Awake()
	{
		if (!instance) instance = this;
	}

	void OnDestroy()
	{
		if (captureRoutine != null)
		{
			StopCoroutine(captureRoutine);
			captureRoutine = null;
		}
			
		if (instance == this) instance = null;
	}

	/// <summary>
	/// 갤러리 버튼 클릭 시 부여되는 매소드 : 기기의 갤러리를 연다.
	/// </summary>
	public void GoGallery(){
		Debug.Log("GoGallery");
		ScreenshotManager.OpenGallery();
    }
    
    /// <summary>
    /// 카메라 버튼 클릭 시 부여되는 매소드
    /// </summary>
    public void DoScreenCapture()
    {
		float flashDuration = UIControl.flashDuration; //capture할 때 깜박이는 듯한 UI를 보여주는 것을 결정하는 변수

		// Pressing again during the flash wait cancels the pending capture rather than starting a
		// second one.
		if (captureRoutine != null)
		{
			StopCoroutine(captureRoutine);
			captureRoutine = null;
			Utils.OnEndScreenCapture();
		} else
		{
			captureRoutine = StartCoroutine(LateInvokeScreenCapture(flashDuration));
		}
    }

	IEnumerator ScreenCapture()
	{
		//프레임 렌더링이 끝난 뒤 화면을 저장한다.
		yield return new WaitForEndOfFrame(); //프레임 대기를 한다.
		ScreenshotManager.SaveScreenshot(captureImageFileName, captureImageFileFolderName, captureFormat);
		yield return new WaitForEndOfFrame(); //프레임 대기를 한다.
        
        captureRoutine = null;

        Utils.OnEndScreenCapture(); //이벤트를 부여한다.
    }

    IEnumerator LateInvokeScreenCapture(float waitTime)
    {
        // Raised before the wait so the flash UI can play for flashDuration before the screenshot
        // is taken.
        Utils.OnStartScreenCapture();

		yield return new WaitForSeconds(waitTime); //플래시 시간만큼 대기한다.
		// Runs as its own coroutine, so stopping captureRoutine after this point does not cancel
		// the save.
		StartCoroutine(ScreenCapture()); //코루틴을 통해 한 프레임에서만 실행할 수 있도록 한다.
    }
}
