/*
 * Holds scene references for the record panel, canvas, logo and buttons, plus a flash colour and
 * duration and ratio settings for logo size and position. GoToLink opens the stored store link
 * through Application.OpenURL.
 */
using GoogleARCore;
using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoBehaviour
{
    [Header("UI Panels")]
    public GameObject recordPanel;
    [Space]	
    public Canvas uiCanvas;

    [Header("UI Buttons")]
    public GameObject promotionLogo;
    public GameObject tutorialButton;
    public GameObject membersButton;


    [Header("Splash")]
    public Image flashImage;
    public Color flashColor = Color.black;
    /// <summary>
    /// Static, so Unity does not serialize it or show it in the Inspector, and all instances share
    /// one value.
    /// </summary>
    public static float flashDuration = 0.3f;


    [Header("Logo")]
    public float sizeXRatio = 0.4f; //40%
    public float sizeYRatio = 0.2f; //20%
    public float posXRatio = 0.8f; //80%
    public float posYRatio = 0.05f; //5%
    public float cameraOffset = 0.005f; //camera offset space

    [Header("MembersLink")]
    protected string memebersAppStoreLink = "market://details?id=com.quavilor.android.voc";


    public void GoToLink()
    {
        Application.OpenURL(memebersAppStoreLink);
    }
}
