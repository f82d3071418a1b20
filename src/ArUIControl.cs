/*
 * Shows and hides the drawing UI in response to app-wide events raised through Utils: screen
 * capture, recording, tutorial on and off, tracking changes and closing the GPS target. Awake
 * builds one handler per event, stores it in a field and subscribes it, and OnDestroy unsubscribes
 * those same stored instances along with the screenshot callback. isTutorialOn, set by the
 * tutorial handlers, overrides requests to show the plane-search notifier. For captures and
 * recordings a promotion logo is sized and placed on a plane just beyond the camera's near clip
 * plane.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GoogleARCore;

public class ArUIControl : UIControl
{
    [Header("UI Panels")]
    public GameObject drawingPanel;
    public PlaneFindPanelControl searchPlaneNotifier;

    [Header("UI Images")]
    [SerializeField]
    public LanguageImages[] searchPanelImages;

    private bool isTutorialOn = false;

    /// <summary>
    /// Keeping each lambda lets OnDestroy remove the exact delegate that was added; a new lambda
    /// written in -= would not match.
    /// </summary>
    Utils.voidMethod onStartScreenCapture, onEndScreenCapture, onGPSTargetClose, onSessionLostTracking, onSessionIsTracking,
        onStartRecord, onStopRecord, onTutorialActive, onTutorialDeactive;

    #region Awake&Start

    void Awake()
	{
        AddMethodsToUtilDelegate();
        ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
	}

    void OnDestroy()
    {
        Utils.OnStartScreenCapture -= onStartScreenCapture;
        Utils.OnEndScreenCapture -= onEndScreenCapture;
        Utils.OnGPSTargetCloseEvent -= onGPSTargetClose;
        Utils.OnSessionLostTracking -= onSessionLostTracking;
        Utils.OnSessionIsTracking -= onSessionIsTracking;
        Utils.OnStartRecord -= onStartRecord;
        Utils.OnStopRecord -= onStopRecord;
        Utils.OnTutorialActive -= onTutorialActive;
        Utils.OnTutorialDeactive -= onTutorialDeactive;
        ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
    }
    #endregion
    #region Init Methods

    private void SetGUIAlpha(float alpha)
    {
        uiCanvas.GetComponent<CanvasGroup>().alpha = alpha;
    }

    void AddMethodsToUtilDelegate()
    {
        // The assignment stores the handler in its field, and that same instance is subscribed.
        Utils.OnStartScreenCapture += onStartScreenCapture = () =>
        {
            DoFlashEffect();

            // Hides the GUI by alpha, leaving the canvas enabled.
            SetGUIAlpha(0);
            if (promotionLogo)
            {
                promotionLogo.SetActive(true);
            }
            SetPromotionLogoTransform();
        };
        Utils.OnEndScreenCapture += onEndScreenCapture = () =>
        {
            SetGUIAlpha(1);
            if (promotionLogo)
            {
                promotionLogo.SetActive(false);
            }
        };
        Utils.OnGPSTargetCloseEvent += onGPSTargetClose = () =>
        {
            SetARDrawingGUIActive(true);
        };
        Utils.OnSessionLostTracking += onSessionLostTracking = () =>
        {
            SetPlaneFindNotifierActive(true);
        };
        Utils.OnSessionIsTracking += onSessionIsTracking = () =>
        {
            SetPlaneFindNotifierActive(false);
            // Hides any flash image still showing when tracking resumes.
            if (flashImage) flashImage.enabled = false;
        };
        Utils.OnStartRecord += onStartRecord = () =>
        {
            if (tutorialButton)
            {
                tutorialButton.SetActive(false);
            }
            if (membersButton)
            {
                membersButton.SetActive(false);
            }
            if (drawingPanel)
            {
                drawingPanel.SetActive(false);
            }
            if (promotionLogo)
            {
                promotionLogo.SetActive(true);
            }

            SetPromotionLogoTransform();
        };
        Utils.OnStopRecord += onStopRecord = () =>
        {
            if (tutorialButton)
            {
                tutorialButton.SetActive(true);
            }
            if (membersButton)
            {
                membersButton.SetActive(true);
            }
            if (drawingPanel)
            {
                drawingPanel.SetActive(true);
            }
            if (promotionLogo)
            {
                promotionLogo.SetActive(false);
            }
        };
        Utils.OnTutorialActive += onTutorialActive = () =>
        {
            // Set before SetPlaneFindNotifierActive runs, so that call takes its tutorial branch
            // and hides the notifier.
            isTutorialOn = true;
            SetARDrawingGUIActive(false);
            if (drawingPanel)
            {
                drawingPanel.SetActive(false);
            }
            if (recordPanel)
            {
                recordPanel.SetActive(false);
            }
            if (tutorialButton)
            {
                tutorialButton.SetActive(false);
            }
            if (membersButton)
            {
                membersButton.SetActive(false);
            }

            if (searchPlaneNotifier)
            {
                SetPlaneFindNotifierActive(false);
            }

            if (promotionLogo)
            {
                promotionLogo.SetActive(false);
            }
        };
        Utils.OnTutorialDeactive += onTutorialDeactive = () =>
        {
            // Cleared first so the notifier call below is no longer forced to hide.
            isTutorialOn = false;
            if (drawingPanel)
            {
                drawingPanel.SetActive(true);
            }
            // Shows the notifier again if tracking was lost while the tutorial hid it.
            if (searchPlaneNotifier)
            {
                SetPlaneFindNotifierActive(Session.Status != SessionStatus.Tracking);
            }
            if (recordPanel)
            {
                recordPanel.SetActive(true);
            }
            if (tutorialButton)
            {
                tutorialButton.SetActive(true);
            }
            if (membersButton)
            {
                membersButton.SetActive(true);
            }
            if (promotionLogo)
            {
                promotionLogo.SetActive(false);
            }
        };
    }
    /// <summary>
    /// Toggles the drawing and record panels together; any that are missing are skipped.
    /// </summary>
    void SetARDrawingGUIActive(bool val)
    {
        if (drawingPanel)
        {
            drawingPanel.SetActive(val);
        }
        if (recordPanel)
        {
            recordPanel.SetActive(val);
        }
    }

    void SetPlaneFindNotifierActive(bool val)
    {
        // During the tutorial the notifier is forced off whatever val asks.
        if (isTutorialOn)
        {
            if (searchPlaneNotifier.gameObject.activeSelf)
            {
                searchPlaneNotifier.gameObject.SetActive(false);
            }
            return;
        }

        // searchPanelImages needs an entry at every language index; the first image of that entry
        // is passed in on each call.
        int index = LocalizingManager.CurLanguage;
        searchPlaneNotifier.Initiate(searchPanelImages[index].images[0]);
        searchPlaneNotifier.SetPlaneFindPanelActive(val);
    }
    #endregion
    #region PromotionFunc

    public void SetPromotionLogoTransform()
    {
        if (!promotionLogo)
            return;

        SpriteRenderer logoRenderer = promotionLogo.GetComponent<SpriteRenderer>();
        // bound size of image
        float imageSizeY = logoRenderer.sprite.bounds.size.y;
        float imageSizeX = logoRenderer.sprite.bounds.size.x;

        float planeDepth = Camera.main.nearClipPlane + cameraOffset;

        // The view height at planeDepth is 2·tan(fov/2)·depth, where the angle expression converts
        // fov to radians and halves it. With fov 60 and depth 1 the height is about 1.155, and the
        // width multiplies that by aspect.
        float heightOnPlane = 2.0f * Mathf.Tan(Camera.main.fieldOfView * 2 * Mathf.PI / 360f / 2) * planeDepth;
        float widthOnPlane = heightOnPlane * Camera.main.aspect;

        // Dividing the view size by the sprite's bounds means a ratio of 1 fills the view along
        // that axis.
        promotionLogo.transform.localScale = new Vector3((widthOnPlane / imageSizeX) * sizeXRatio, (heightOnPlane / imageSizeY) * sizeYRatio, 1);
        promotionLogo.SetActive(true);

        // posXRatio and posYRatio are fractions of the screen size, converted to world space at
        // the same depth used for sizing.
        Vector3 promotionlogopos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * posXRatio, Screen.height * posYRatio, planeDepth));
        promotionLogo.transform.position = promotionlogopos;
    }
    #endregion
    #region GUI Visible Control
    /// <summary>
    /// Restores the canvas once a screenshot is delivered; the image itself is not used here.
    /// </summary>
    void ScreenshotTaken(Texture2D image)
    {
        uiCanvas.enabled = true;
    }

    void DoFlashEffect()
    {
        StartCoroutine(FlashEffect(flashDuration));
    }

    /// <summary>
    /// Fades flashColor's alpha from 1 to 0 over flashDur seconds, one step per frame; for example,
    /// a flashDur of 0.5 gives alpha 0.5 at 0.25 s. A flashDur of zero or less skips the loop and
    /// only toggles the image.
    /// </summary>
    IEnumerator FlashEffect(float flashDur)
    {
        if (!flashImage)
        {
            yield break;
        }

        flashImage.enabled = true;

        flashImage.color = flashColor;

        float dTime = 0;
        Color curColor = flashImage.color;
        while (dTime < flashDur)
        {
            curColor.a = Mathf.Lerp(1f, 0f, dTime / flashDur);
            flashImage.color = curColor;
            dTime += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        flashImage.enabled = false;
        yield return new WaitForEndOfFrame();
    }
    #endregion
}
