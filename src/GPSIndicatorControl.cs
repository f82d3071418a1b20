/*
 * Drives an on-screen arrow that points the user toward the selected GPS landmark and shows how
 * far away it is. Each frame, Update reads the distance and bearing from GPSManager, adds the
 * device heading from NorthHorizonAngle, and passes the result to SetIndicatorAngle. When the
 * target is within innerViewAngle of straight ahead, the arrow is pinned and the "looking" popup
 * shows; otherwise the arrow turns toward the target with the "search" popup. A pen animation can
 * interrupt the first sighting. Handlers on Utils events set isAnimationEnd, isAnimationLoop and
 * isIndicatorAllowActive, and Update and SetIndicatorAngle read these flags to decide what to
 * show.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Networking;

public class GPSIndicatorControl : MonoBehaviour
{
    public GPSManager gpsManager;

    [Header("Camera")]
    public Camera gyroCamera;
    public Camera indicatorDrawCamera;

    private double distance = 0.0f;

    [Header("Indicator")]
    public RectTransform canvasRect;
    public GameObject indicatorParent;
    public RectTransform indicatorTransformPivot;
    public RectTransform indicatorImagePivot;
    public Text distanceText;

    /// <summary>
    /// innerFixedAngle is the Z rotation the arrow is set to whenever the target counts as in view,
    /// in place of the computed bearing.
    /// </summary>
    [Space]
    public float innerFixedAngle;

    public Animator indicatorAnimator;
    public RectTransform moveRect;

    

    private bool isInFrontCanvas;
    private float angle = 0.0f;

    // UI Popup (GPS씬 한정)
    [Space]
    public GameObject searchPopup;
    public GameObject lookingPopup;
    
    private int indicatorStateHash;
    private int indicatorStateBoolHash;
    

    [Header("Pen Animation")]
    public PenAnimationControl penAnimationController;
    public GameObject penAnimationPanel;
    /// <summary>
    /// Becomes false when the stored preference is -1, or after the animation is exited or set to
    /// never play. While it is true, a sighting starts the pen animation.
    /// </summary>
    private bool isAnimationLoop = true;
    /// <summary>
    /// Between the pen animation start and end events this is false, and SetIndicatorAngle then
    /// leaves the arrow and popups as they are.
    /// </summary>
    private bool isAnimationEnd = true;
    /// <summary>
    /// Set when the pen animation is shown and cleared when the target leaves view, so the
    /// animation plays at most once per sighting.
    /// </summary>
    private bool wasAnimationPlayedOnce = false;


    

    /// <summary>
    /// Update keeps the indicator hidden until the accumulated deltaTime passes this many seconds.
    /// </summary>
    private float waitTime = 2.0f;

    [Header("For Calculation")]
    public int convertMeter = 1000; // 몇 m 이하(이상)일때 km 단위로 표현

    /// <summary>
    /// Of these two flags, only isAppearAnimationStart is read, by the screen-position overload,
    /// where it gates any rotation of the arrow.
    /// </summary>
    private bool isAppearAnimationEnd = false;
    private bool isAppearAnimationStart = false;

    [Header("Gyro")]
    public NorthHorizonAngle northHorizonAngle;
    private float deltaTime = 0.0f;
    private float calcAngle;

    private string DebugString = string.Empty;

    public bool showDebug = false;
    /// <summary>
    /// These fields are updated only in OnGUI, as running extremes of angle for the debug readout.
    /// The SetIndicatorAngle overloads use locals with the same names.
    /// </summary>
    private float minAngle, maxAngle;

    /// <summary>
    /// Half-width in degrees of the in-view window. With 60, a target within ±60° of straight ahead
    /// counts as seen.
    /// </summary>
    [Space]
    [SerializeField]
    private float innerViewAngle = 60.0f;
    /// <summary>
    /// Multiplied by Time.deltaTime to form the Lerp factor in SmoothIndicatorAngle, so larger
    /// values make the arrow catch up faster.
    /// </summary>
    private float smoothTime = 1.5f;

    [Header("Indicator Animation")]
    public string indicatorStateName = "IndicatorState";
    public string indicatorBoolName = "IsLookingAtShowcase";
    public string appearAnimationName = "IndicatorAppear";
    public string disappearAnimationName = "IndicatorDisappear";

    /// <summary>
    /// Records which animator state was last requested, so the screen-position overload sets the
    /// animator bool only on a change.
    /// </summary>
    private enum IndicatorType
    {
        None = -1,
        SearchShowcase = 0,
        LookingAtShowcase = 1,
        Changing = 2,
    }

    private IndicatorType curType = IndicatorType.None;

    /// <summary>
    /// Cleared while a recording or screen capture is in progress, which makes Update's gate hide
    /// the indicator.
    /// </summary>
    private bool isIndicatorAllowActive = true;

    public void IsAppearAnimationEnd(bool val)
    {
        isAppearAnimationEnd = val;
    }

    public void IsAppearAnimationStart(bool val)
    {
        isAppearAnimationStart = val;
    }

    /// <summary>
    /// Runs on the target-close event. It turns the pen animation off for later runs, hides the
    /// popups and arrow, and marks the animation as finished.
    /// </summary>
    void GPSDestroyMethods()
    {
        SetAnimationNeverPlay();
        SetPopupImageActive(false);
        indicatorParent.SetActive(false);
        isAnimationEnd = true;
        DeleteMethodFromUtilsDelegate();
    }

    void Awake()
    {
        // Hashing the parameter names once lets the SetBool calls pass integers instead of strings
        // each frame.
        indicatorStateHash = Animator.StringToHash(indicatorStateName);
        indicatorStateBoolHash = Animator.StringToHash(indicatorBoolName);
        // Subscribes in Awake; GPSDestroyMethods removes only the record and capture handlers, not
        // the others added here. OnDestroy removes them all.
        AddToUtilDelegate();

        // Replaces any reference set in the inspector with the first GPSManager found in the
        // loaded scenes.
        gpsManager = FindObjectOfType<GPSManager>();    
    }

    // Start is called before the first frame update
    void Start()
    {
        if(penAnimationController != null)
        {
            string key = penAnimationController.AnimationAllowedPrefKey;
            bool isAppFirstExecute = Utils.GetAppIsFirstOpen();

            int prefVal = Utils.GetPlayerPrefsInt(key);

            // A stored -1 disables the pen animation; any other value leaves it looping.
            isAnimationLoop = (prefVal == -1) ? false : true;

            // On the app's first open the preference is written as 1 and Start returns, so
            // isAnimationEnd keeps its initial value of true.
            if(isAppFirstExecute)
            {
                prefVal = 1;
                Utils.SetPlayerPrefs(key, prefVal);
                return;
            }
            else
            {
                // On later opens the value that was read is written back, and a -1 destroys the
                // animation objects.
                Utils.SetPlayerPrefs(key, prefVal);
                isAnimationEnd = true;
                if(prefVal == -1)
                {
                    penAnimationController.DestroyAnimationObjects();
                    return;
                }
            }
            
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Once the target-close event has fired, the indicator stays in the state
        // GPSDestroyMethods left it in.
        if(Utils.isGPSTargetCloseEventCalled) return;

        if (!Input.location.isEnabledByUser)
        {
            return;
        }

        #region border case

        // deltaTime only grows, so the waitTime gate applies only to the first seconds of updates.
        deltaTime += Time.deltaTime;

        // If any condition is unmet, the arrow, popups and pen animation are hidden and
        // isAnimationEnd is set, so the arrow can reappear as soon as all conditions hold again.
        if ((deltaTime <= waitTime) || !GPSManager.IsGPSTargetSelected || !GPSManager.IsGPSRunning || !Input.gyro.enabled || GPSUIControl.IsTutorialActive || !isIndicatorAllowActive)
        {
            indicatorParent.SetActive(false);
            SetPopupImageActive(false);
            if(penAnimationController != null)
                penAnimationController.gameObject.SetActive(false);

            isAnimationEnd = true;

            return;
        }
        #endregion
        
        distance = gpsManager.GetDistance();

        SetGPSDistance(distance);

        // angle is the device heading plus the bearing to the target. GetAngle returns -1 when no
        // target is set, but the gate above has already checked that.
        angle = northHorizonAngle.GetNorthHorizonAngle() + gpsManager.GetAngle();
       
        float radAng = angle * Mathf.Deg2Rad;
        
        float cos = Mathf.Cos(radAng);
        float sin = Mathf.Sin(radAng);

        // X, Y 로 수평면 지표가 뒤집혀 보이는 걸 해결함.
        float alpha = Mathf.Atan2(-sin, cos);
        // Atan2(-sin, cos) gives minus angle folded into (-180, 180]. For example, angle 30 gives
        // -30, and angle 200 gives 160.
        alpha *= Mathf.Rad2Deg;

        // With a single float argument, C# picks the one-parameter overload, because the other
        // candidate would need its default argument.
        SetIndicatorAngle(alpha);
    }

    void SetGPSDistance(double distance)
    {
        // Values are truncated. For example, 2750 shows "2km" and 999.9 shows "999m".
        if(distance >= convertMeter)
        {
            distanceText.text = ((int)(distance / 1000.0f)) + "km";
        }
        else
        {
            distanceText.text = ((int)(distance)) + "m";
        }
    }

    private void SmoothIndicatorAngle(float zAngle)
    {
        // Quaternion.Lerp clamps its factor to [0, 1]. At 60 fps the factor is about 0.025, so the
        // arrow covers a small share of the remaining turn each frame instead of snapping.
        indicatorImagePivot.rotation = Quaternion.Lerp(indicatorImagePivot.rotation, Quaternion.Euler(0, 0, zAngle), Time.deltaTime * smoothTime);
    }

    void SetIndicatorAngle(Vector2 screenPos, float zAngle, bool isInFront)
    {
        SetPopupImageActive(false);

        // The target counts as seen only when its screen point lies inside moveRect and it is in
        // front of the camera.
        if(RectTransformUtility.RectangleContainsScreenPoint(moveRect, screenPos) && isInFront) // 화면에 대상이 있을 경우
        {
            DebugString = "각도 안";

            if(isAnimationLoop && !wasAnimationPlayedOnce)
            {
                DebugString += "애니메이션 재생";
                indicatorParent.SetActive(false);
                penAnimationController.gameObject.SetActive(true);
                wasAnimationPlayedOnce = true;
                return;
            }

            if(isAnimationEnd)
            {
                indicatorParent.SetActive(true);
                
                // The first in-view frame only sets the animator bool and records the state; the
                // popup and fixed angle follow from the next frame on.
                if(curType != IndicatorType.LookingAtShowcase)
                {
                    DebugString += " 애니메이션 재생 X || 재생완료";

                    indicatorAnimator.SetBool(indicatorStateBoolHash, true);
            
                    curType = IndicatorType.LookingAtShowcase;
                }
                else
                {
                    lookingPopup.SetActive(true);

                    if(isAppearAnimationStart)
                    {
                        indicatorImagePivot.rotation = Quaternion.Euler(0, 0, innerFixedAngle);
                    }
                }
                    
            }
        }    
        else // 화면에서 표시된 대상이 없을 경우
        {
            DebugString = "각도 밖";

            if(isAnimationEnd)
            {
                indicatorParent.SetActive(true);
                
                if(curType != IndicatorType.SearchShowcase)
                {
                    DebugString += " 애니메이션 재생 X || 재생완료";

                    indicatorAnimator.SetBool(indicatorStateBoolHash, false);

                    curType = IndicatorType.SearchShowcase;
                }
                else
                {
                    DebugString += " 업데이트";
                    searchPopup.SetActive(true);
                    
                    // Leaving view re-arms the pen animation for the next sighting.
                    wasAnimationPlayedOnce = false;

                    if(isAppearAnimationStart)
                    {
                       SmoothIndicatorAngle(zAngle);
                    }  
                }
            }
        }
    }

    void SetIndicatorAngle(float zAngle, bool isInFront = false)
    {
        SetPopupImageActive(false);

        // isInFront defaults to false, so calls that omit it always take the out-of-view branch
        // below.
        float angle = zAngle;

        if (angle > 180)
        {
            angle -= 180f;
        }
        else if (angle < -180)
        {
            angle += 180f;
        }
        
        float gpsAngle = gpsManager.GetAngle();

        float maxAngle = innerViewAngle + gpsAngle;
        float minAngle = gpsAngle - innerViewAngle;

        if(maxAngle > 180)
        {
            maxAngle -= 180f;
        }
        else if (maxAngle < -180)
        {
            maxAngle += 180f;
        }

        if (minAngle > 180)
        {
            minAngle -= 180f;
        }
        else if (minAngle < -180)
        {
            minAngle += 180f;
        }



        if(isInFront && angle >= minAngle && angle <= maxAngle) // 화면에 대상이 있을 경우
        {

             DebugString = "각도 안";

            if(isAnimationLoop && !wasAnimationPlayedOnce)
            {
                DebugString += "애니메이션 재생";
                indicatorParent.SetActive(false);
                penAnimationController.gameObject.SetActive(true);
                wasAnimationPlayedOnce = true;
                return;
            }

            if(isAnimationEnd)
            {
                   lookingPopup.SetActive(true);
                   
                    indicatorParent.SetActive(true);

                    indicatorImagePivot.rotation = Quaternion.Euler(0, 0, innerFixedAngle);  
            }      
        }    
        else // 화면에서 표시된 대상이 없을 경우
        {
            DebugString = "각도 밖";

            if(isAnimationEnd)
            {
                indicatorParent.SetActive(true);
                searchPopup.SetActive(true);   
                wasAnimationPlayedOnce = false;

                SmoothIndicatorAngle(zAngle);
            }
        }

    }

    void SetIndicatorAngle(float zAngle)
    {
        SetPopupImageActive(false);

        // Maps the angles Update passes in to [-180, 180). For example, 170 stays 170, and 180
        // becomes -180, because C# % keeps the sign of the dividend.
        calcAngle = (zAngle + 180) % 360 - 180;

        float gpsAngle = 0;

        float maxAngle = innerViewAngle + gpsAngle;
        float minAngle = gpsAngle - innerViewAngle;

        // The target is in view when calcAngle lies within ±innerViewAngle. With 60, a calcAngle
        // of -45 is in view and 75 is not.
        if(Mathf.Abs(calcAngle) <= innerViewAngle) // 화면에 대상이 있을 경우
        {

             DebugString = "각도 안";

            // The null check lets scenes without a pen animation controller go straight to the
            // arrow.
            if(isAnimationLoop && !wasAnimationPlayedOnce && penAnimationController)
            {
                DebugString += "애니메이션 재생";
                indicatorParent.SetActive(false);
                penAnimationController.gameObject.SetActive(true);
                wasAnimationPlayedOnce = true;
                return;
            }

            if(isAnimationEnd)
            {
                   lookingPopup.SetActive(true);
                   
                    indicatorParent.SetActive(true);

                    indicatorImagePivot.rotation = Quaternion.Euler(0, 0, innerFixedAngle);  
            }    
        }    
        else // 화면에서 표시된 대상이 없을 경우
        {
            DebugString = "각도 밖";

            if(isAnimationEnd)
            {
                indicatorParent.SetActive(true);

                searchPopup.SetActive(true);   
                wasAnimationPlayedOnce = false;

                // The arrow is set directly rather than smoothed. 360 minus the field angle is the
                // same rotation as alpha: angle 30 gives 330, which equals -30.
                indicatorImagePivot.rotation = Quaternion.Euler(0, 0, 360f - angle);
            }
        }

    }


    /// <summary>
    /// Each popup is checked for null, so scenes may leave either one unassigned.
    /// </summary>
    void SetPopupImageActive(bool val)
    {
        if(searchPopup)
        {
            searchPopup.SetActive(val);
        }

        if(lookingPopup)
        {
            lookingPopup.SetActive(val);
        }
    }

    /// <summary>
    /// Stores -1, which the next Start reads as the animation being turned off.
    /// </summary>
    public void SetAnimationNeverPlay()
    {
        // Besides writing the preference, this stops looping for the rest of the current session.
        isAnimationLoop = false;
        if(penAnimationController)
        {
            Utils.SetPlayerPrefs(penAnimationController.AnimationAllowedPrefKey, -1);
        }
        
    }

    /// <summary>
    /// Runs on the pen animation start event. Setting isAnimationEnd to false freezes
    /// SetIndicatorAngle's updates while the panel is showing.
    /// </summary>
    void PenAnimationStartMethods()
    {
        if(penAnimationPanel)
            penAnimationPanel.SetActive(true);
        isAnimationEnd = false;
        if(indicatorParent)
            indicatorParent.SetActive(false);
        SetPopupImageActive(false);
    }

    /// <summary>
    /// Both popups are shown here; the next SetIndicatorAngle call hides them and re-enables only
    /// the one that applies.
    /// </summary>
    void PenAnimationEndMethods()
    {
        if(penAnimationPanel)
            penAnimationPanel.SetActive(false);
        SetPopupImageActive(true);
        isAnimationEnd = true;

        indicatorTransformPivot.gameObject.SetActive(true);
        indicatorParent.SetActive(true);
    }

    /// <summary>
    /// Exiting stops further loops this session without writing the preference, unlike
    /// SetAnimationNeverPlay.
    /// </summary>
    void PenAnimationExitMethods()
    {
        if(penAnimationPanel)
            penAnimationPanel.SetActive(false);
        isAnimationLoop = false;
        isAnimationEnd = true;
    }

    /// <summary>
    /// Recording and capture each hide the indicator through Update's gate until the matching stop
    /// event arrives.
    /// </summary>
    void OnStartRecord()
    {
        isIndicatorAllowActive = false;
    }

    void OnStopRecord()
    {
        isIndicatorAllowActive = true;
    }

    void OnStartCapture()
    {
        isIndicatorAllowActive = false;
    }

    void OnStopCapture()
    {
        isIndicatorAllowActive = true;
    }

    void AddToUtilDelegate()
    {
        Utils.OnPenAnimationStart += PenAnimationStartMethods;
        Utils.OnPenAnimationEnd += PenAnimationEndMethods;
        Utils.OnPenAnimationExit += PenAnimationExitMethods;
        Utils.OnGPSTargetCloseEvent += GPSDestroyMethods;
        Utils.OnStartRecord += OnStartRecord;
        Utils.OnStopRecord += OnStopRecord;
        Utils.OnStartScreenCapture += OnStartCapture;
        Utils.OnEndScreenCapture += OnStopCapture;
    }

    void DeleteMethodFromUtilsDelegate()
    {
        Utils.OnStartRecord -= OnStartRecord;
        Utils.OnStopRecord -= OnStopRecord;
        Utils.OnStartScreenCapture -= OnStartCapture;
        Utils.OnEndScreenCapture -= OnStopCapture;
    }

    void OnDestroy()
    {
        DeleteMethodFromUtilsDelegate();
        Utils.OnPenAnimationStart -= PenAnimationStartMethods;
        Utils.OnPenAnimationEnd -= PenAnimationEndMethods;
        Utils.OnPenAnimationExit -= PenAnimationExitMethods;
        Utils.OnGPSTargetCloseEvent -= GPSDestroyMethods;
    }

    /// <summary>
    /// The label named NorthAngle prints maxAngle, the running maximum tracked here, and the label
    /// named GPSAngle prints the device heading.
    /// </summary>
    void OnGUI()
    {
        if(!showDebug) return;

        GUILayout.BeginVertical();
        if(minAngle >= angle) minAngle = angle;
        if(maxAngle <= angle) maxAngle = angle;
        GUILayout.Label($"<size=50><color=red>Angle: {angle}  \nCalcAngle: {calcAngle} \nNorthAngle: {maxAngle} \nGPSAngle: {northHorizonAngle.GetNorthHorizonAngle()} \n Debug:" +DebugString+ "</color></size>");
        GUILayout.EndVertical();
    }
}
