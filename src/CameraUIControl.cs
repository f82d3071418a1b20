/*
 * Switches the camera screen's controls in response to static screenshot, recording and tutorial
 * events, and each visibility change after Start comes from those subscriptions. Start sets the
 * idle layout: seek bar hidden, gallery button hidden, record sprite shown. Starting a recording
 * shows the seek bar and stop sprite and hides capture and gallery. Stopping restores them, and a
 * taken screenshot becomes the thumbnail.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraUIControl : MonoBehaviour
{
    [Header("GUI Objects")]
    public GameObject[] guiObjects;

    [Header("Capture")]
    public GameObject captureButton;
    public Image captureThumbnail;
    public GameObject galleryButton;

    [Header("Record")]
    public RecordSeekBar seekBar;
    public Image recordButtonImage;
    public Sprite recordImage;
    public Sprite stopImage;

    private void Awake()
    {
        // Static events keep this handler until OnDestroy removes it. The tutorial handler only
        // deactivates the object, which does not call OnDestroy, so OnTutorialDeactive can still
        // bring it back.
        ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved += ScreenshotSaved;
        Utils.OnStartRecord += SetRecordGUI;
        Utils.OnStopRecord += DeactiveRecordGUI;
        Utils.OnTutorialActive += OnTutorialActive;
        Utils.OnTutorialDeactive += OnTutorialDeactive;
    }

    private void OnTutorialActive()
    {
        gameObject.SetActive(false);
    }

    private void OnTutorialDeactive()
    {
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved -= ScreenshotSaved;
        Utils.OnStartRecord -= SetRecordGUI;
        Utils.OnStopRecord -= DeactiveRecordGUI;
        Utils.OnTutorialActive -= OnTutorialActive;
        Utils.OnTutorialDeactive -= OnTutorialDeactive;
    }

    void Start()
    {
        seekBar.gameObject.SetActive(false);
        galleryButton.SetActive(false);
        recordButtonImage.sprite = recordImage;
    }

    /// <summary>
    /// Share camera에 존재하는 모든 UI를 active/deactive 시킴.
    /// instanced된 UI 역시 scripting에 잡히는 것을 확인.
    /// </summary>
    /// 
    void SetCamGUIActive(bool val)
    {
        galleryButton.SetActive(val);
        recordButtonImage.gameObject.SetActive(val);
        captureButton.SetActive(val);
    }

    void SetRecordGUI()
    {
        seekBar.gameObject.SetActive(true);
        recordButtonImage.sprite = stopImage;

        //record도중에 다른 고장을 원천 차단
        captureButton.SetActive(false);
        galleryButton.SetActive(false);
    }

    void DeactiveRecordGUI()
    {
        seekBar.gameObject.SetActive(false);
        recordButtonImage.sprite = recordImage;

        // Restores the idle buttons that SetRecordGUI hid.
        galleryButton.SetActive(true);
        captureButton.SetActive(true);
    }

    void ScreenshotTaken(Texture2D image)
    {
        Debug.Log("ScreenshotTaken");
        // The sprite covers the whole texture, with its pivot at the centre.
        captureThumbnail.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
        // White leaves the thumbnail sprite untinted.
        captureThumbnail.color = Color.white;
        galleryButton.SetActive(true);
        // Turns gallery, record and capture buttons on together.
        SetCamGUIActive(true);
        
    }

    void ScreenshotSaved(string path)
    {
        Debug.Log("\nScreenshot finished saving to " + path);
    }
}
