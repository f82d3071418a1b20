/*
 * Drives the GPS-stage UI by subscribing to static Utils events in Awake, which show or hide the
 * record panel, tutorial, members button, promotion logo and pen-animation panel. Each frame it
 * checks that location services are on, until the GPS-target close event fires. That close event
 * stops recording, shows the AR plane-finding panel and detaches the GPS-only handlers. The static
 * Utils.isGPSTargetCloseEventCalled flag is the shared state: once it is set, Update stops polling
 * and the pen handlers do nothing. Start opens the tutorial on first launch, and its visibility is
 * mirrored in a static flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GPSUIControl : UIControl
{
	public GPSIndicatorControl gpsIndicatorController;
	public GameObject penAnimationPanel;
	public PopupManager popupController;

	/// <summary>
	/// Static, so the value outlives this instance and scene loads; only SetTutorialActive writes
	/// it.
	/// </summary>
	private static bool isTutorialActive = false;

	[Header("Camera")]
	public Camera gyroCamera;

	[Header("Tutorial")]
	public GameObject tutorialPanel;

	public GameObject arPlaneFindPanel;

	/// <summary>
	/// Kept so OnDestroy can remove the exact lambda instances added in AddMethodsToUtilDelegate.
	/// </summary>
	Utils.voidMethod onPenAnimationStart, onPenAnimationEnd, onGPSTargetClose;

	public static bool IsTutorialActive => isTutorialActive;

	public void Set30mIn()
	{
		// The flag makes repeat calls do nothing. Here close handlers run while the flag is still
		// false; MoveToARScene sets it first, so its handlers see true.
		if(!Utils.isGPSTargetCloseEventCalled)
		{
			Utils.OnGPSTargetCloseEvent();
			Utils.isGPSTargetCloseEventCalled = true;
		}
	}

	public void SetTutorialActive(bool val)
	{
		// Returns when the panel is missing or already in the requested state, so the tutorial
		// events fire only on a real change.
		if(!tutorialPanel || tutorialPanel.activeSelf == val) return;
		tutorialPanel.SetActive(val);
		isTutorialActive = val;
		if(val) Utils.OnTutorialActive();
		else Utils.OnTutorialDeactive();
	}

	void Awake() 
	{
		AddMethodsToUtilDelegate();
	}

	void OnDestroy()
	{
		DeleteMethodsFromUtilsDelegate();
		Utils.OnPenAnimationStart -= onPenAnimationStart;
		Utils.OnPenAnimationEnd -= onPenAnimationEnd;
		Utils.OnGPSTargetCloseEvent -= onGPSTargetClose;
	}

	void Start() 
	{
		// The close handler calls Utils.SetAppIsFirstOpen, so the tutorial opens again the next
		// time this Start runs after a close.
		if(Utils.GetAppIsFirstOpen())
		{
			SetTutorialActive(true);
			Utils.SetAppIsNotFirstOpen();
		}
	}

	void Update()
	{
		if(Utils.isGPSTargetCloseEventCalled) return;
        CheckGPSEnabled();
	}

    public void CheckGPSEnabled()
    {
        if(!popupController) return;
        // The IsPopupDisplaying check stops the popup from being re-initiated every frame while
        // location stays disabled.
        if(!Input.location.isEnabledByUser && !popupController.IsPopupDisplaying()) popupController.Initiate(null, null);
    }

	public void MoveToARScene()
	{
		Utils.isGPSTargetCloseEventCalled = true;
		Utils.OnGPSTargetCloseEvent();
	}

	void OnStartRecordMethod()
	{
		// The Utils events are static and can fire outside this scene, so each handler returns
		// unless StageManager reports the GPS scene.
		if(!StageManager.Instance.IsGPSScene()) return;
		if(tutorialButton) tutorialButton.SetActive(false);
		if(membersButton) membersButton.SetActive(false);
		if(promotionLogo) promotionLogo.SetActive(true);
	}

	void OnStopRecordMethod()
	{
		if(!StageManager.Instance.IsGPSScene()) return;
		if(tutorialButton) tutorialButton.SetActive(true);
		if(membersButton) membersButton.SetActive(true);
		if(promotionLogo) promotionLogo.SetActive(false);
	}

	void OnStartScreenCaptureMethod()
	{
		if(!StageManager.Instance.IsGPSScene()) return;
		Debug.Log("OnStartScreenCaptureMethod");
		DoFlashEffect();
		// Alpha 0 hides the whole canvas during the capture, while the promotion logo is switched
		// on.
		SetGUIAlpha(0);
		if(promotionLogo) promotionLogo.SetActive(true);
	}

	void OnEndScreenCaptureMethod() 
	{
		if(!StageManager.Instance.IsGPSScene()) return;
		Debug.Log("OnEndScreenCaptureMethod");
		SetGUIAlpha(1);
		if(promotionLogo) promotionLogo.SetActive(false);
	}

	void OnTutorialActiveMethod() 
	{
		if(!StageManager.Instance.IsGPSScene()) return;
		if(recordPanel) recordPanel.SetActive(false);
		if(tutorialButton) tutorialButton.SetActive(false);
		if(membersButton) membersButton.SetActive(false);
		if(promotionLogo) promotionLogo.SetActive(false);
	}

	void OnTutorialDeactiveMethod() 
	{
		if(!StageManager.Instance.IsGPSScene()) return;
		if(recordPanel) recordPanel.SetActive(true);
		if(tutorialButton) tutorialButton.SetActive(true);
		if(membersButton) membersButton.SetActive(true);
		if(promotionLogo) promotionLogo.SetActive(false);
	}

	void AddMethodsToUtilDelegate()
	{
		Utils.OnStartScreenCapture += OnStartScreenCaptureMethod;
		Utils.OnEndScreenCapture += OnEndScreenCaptureMethod;
		Utils.OnStartRecord += OnStartRecordMethod;
		Utils.OnStopRecord += OnStopRecordMethod;
		Utils.OnTutorialActive += OnTutorialActiveMethod;
		Utils.OnTutorialDeactive += OnTutorialDeactiveMethod;

		// Assigning inside += both subscribes the lambda and stores it for removal in OnDestroy.
		Utils.OnPenAnimationStart += onPenAnimationStart = () => 
		{
			// The pen handlers stop acting once the close event has fired.
			if(Utils.isGPSTargetCloseEventCalled) return;
			if(penAnimationPanel) penAnimationPanel.SetActive(true);
			if(recordPanel) recordPanel.SetActive(false);
			if(tutorialButton) tutorialButton.SetActive(false);
			if(membersButton) membersButton.SetActive(false);
			if(promotionLogo) promotionLogo.SetActive(false);
		};

		Utils.OnPenAnimationEnd += onPenAnimationEnd = () => 
		{
			if(Utils.isGPSTargetCloseEventCalled) return;
			if(penAnimationPanel) penAnimationPanel.SetActive(false);
			if(recordPanel) recordPanel.SetActive(true);
			if(tutorialButton) tutorialButton.SetActive(true);
			if(membersButton) membersButton.SetActive(true);
		};

		// Stops recording, resets the first-open flag and detaches the GPS-only handlers; the pen
		// and close lambdas stay subscribed until OnDestroy.
		Utils.OnGPSTargetCloseEvent += onGPSTargetClose = () =>
		{
			// OnStopRecordMethod is still subscribed at this point, so it runs and restores the
			// buttons before the detach below.
			Utils.OnStopRecord();
			Utils.SetAppIsFirstOpen();
			if(arPlaneFindPanel) arPlaneFindPanel.SetActive(true);
			Utils.OnStartScreenCapture -= OnStartScreenCaptureMethod;
			Utils.OnEndScreenCapture -= OnEndScreenCaptureMethod;
			Utils.OnStartRecord -= OnStartRecordMethod;
			Utils.OnStopRecord -= OnStopRecordMethod;
			Utils.OnTutorialActive -= OnTutorialActiveMethod;
			Utils.OnTutorialDeactive -= OnTutorialDeactiveMethod;
		};
	}

	void DeleteMethodsFromUtilsDelegate()
	{
		Utils.OnStartScreenCapture -= OnStartScreenCaptureMethod;
		Utils.OnEndScreenCapture -= OnEndScreenCaptureMethod;
		Utils.OnStartRecord -= OnStartRecordMethod;
		Utils.OnStopRecord -= OnStopRecordMethod;
		Utils.OnTutorialActive -= OnTutorialActiveMethod;
		Utils.OnTutorialDeactive -= OnTutorialDeactiveMethod;
	}

	void SetGUIAlpha(float alpha) { uiCanvas.GetComponent<CanvasGroup>().alpha = alpha; }

	void ScreenshotTaken(Texture2D image) { uiCanvas.enabled = true; }

	void DoFlashEffect() { StartCoroutine(FlashEffect(flashDuration)); }

	/// <summary>
	/// Alpha falls linearly from 1 to 0 over flashDur using frame time; e.g. 0.2 s at 60 fps takes
	/// about 12 frames. A flashDur of 0 skips the loop, and the image is just disabled.
	/// </summary>
	System.Collections.IEnumerator FlashEffect(float flashDur) {
		if(!flashImage) yield break;

		flashImage.enabled = true;
		flashImage.color = flashColor;
		float dTime = 0.0f;

		Color curColor = flashImage.color;
		while(dTime < flashDur) {
			curColor.a = Mathf.Lerp(1, 0, dTime / flashDur);
			flashImage.color = curColor;

			dTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		flashImage.enabled = false;
		yield return new WaitForEndOfFrame();
	}
}
