/*
 * Runs a first-run tutorial as numbered steps checked against the main camera and mouse input.
 * curIdx selects a step type through GetCurTutorialType, and Update runs that type's check every
 * frame. When a check passes it advances curIdx and raises Utils.OnTutorialStepEnd;
 * TutorialManager answers by calling Initiate with the next images, which recomputes the step type
 * and resets the camera baselines. Enabling or disabling the object restarts from step 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    [Header("Image")]
    public Image title; //언어 : 샘플  "3m" 안에서 체험할 수 있습니다."
    public Image guideImage; //샘플 : 카메라를 쳐다보는 사람의 모습 설정
    public Image skipButton; //샘플 : 건너 뛰기

    //튜토 리얼의 타입
    enum TutorialType { LookAhead, Drawing, GoForward, LookBack }
    /// <summary>
    /// Recomputed only in Initiate(sprites), so after curIdx advances Update keeps running the old
    /// check until Initiate is called for the next step.
    /// </summary>
    TutorialType curTutorialType;

    //보여지는 시간
    public float lookAheadShowTime = 3f;

    //시간체크 방식  : 둥글게, 하트로 그리기
    [Header("Check Interaction")]
    public float minCircleDrawTime = 0.5f;
    public float minHeartDrawTime = 0.7f;
    //이동해야 하는 최소 거리
    public float minMoveDistance = 2f;
    /// <summary>
    /// Camera position at the start of the current move step; CheckMove measures from it.
    /// </summary>
    Vector3 prevPos = Vector3.zero;
    public float minRotateAngle = 90f;
    /// <summary>
    /// Camera rotation at the start of the current turn step; CheckLookBack measures from it.
    /// </summary>
    Quaternion prevRotation = Quaternion.identity;
    Camera mainCamera;
    /// <summary>
    /// Total time the mouse button has been held during a drawing step; cleared only when the step
    /// passes or on enable and disable, not on release.
    /// </summary>
    float curDrawTime;

    //이전 Y축 회전값
    float prevYRot;

    
    float initDeltaTime;

    /// <summary>
    /// Set true only when the look-ahead step finishes, which stops Update until Initiate clears it
    /// for the next step.
    /// </summary>
    bool isInteractionEnd;

    int curIdx;


    /// <summary>
    /// Step indices: 0 look ahead, 1 and 3 draw, 2 and 4 move, 5 turn around. The first draw step
    /// (the circle) waits minCircleDrawTime, the second (the heart) minHeartDrawTime.
    /// </summary>
    int[] drawIdx = new int[] { 1, 3 };
    int[] goForwardIdx = new int[] { 2, 4 };
    int lookAheadIdx = 0;
    int lookBackIdx = 5; //끝

    public bool isDebug;

    void OnEnable()
    {
        Inititate();
    }

    /// <summary>
    /// Drawing is re-allowed here because the look-ahead step blocks it and might be cut off before
    /// its time runs out.
    /// </summary>
    void OnDisable()
    {
        Inititate();
        ARDrawing.isDrawingAllowed = true;
    }

    void Inititate()
    {
        mainCamera = Camera.main;
        initDeltaTime = 0;
        curDrawTime = 0;
        prevPos = mainCamera.transform.position;
        prevRotation = mainCamera.transform.rotation;
        prevYRot = mainCamera.transform.eulerAngles.y;

        curIdx = 0;
        isInteractionEnd = false;
    }

    public void Initiate(Sprite titleSprite, Sprite guideSprite, Sprite skipSprite)
    {
        title.sprite = titleSprite;
        guideImage.sprite = guideSprite;
        skipButton.sprite = skipSprite;

        // curIdx has already been advanced by the passed check, so this picks the type of the new
        // step.
        curTutorialType = GetCurTutorialType();

        if (mainCamera == null)
            mainCamera = Camera.main;

        prevPos = mainCamera.transform.position;
        prevRotation = mainCamera.transform.rotation;
        prevYRot = mainCamera.transform.eulerAngles.y;
        initDeltaTime = 0;
        isInteractionEnd = false;
    }

    public void SetTutorialActive(bool val)
    {
        gameObject.SetActive(val);
    }

    void Update()
    {
        if (isInteractionEnd) return;

        switch (curTutorialType)
        {
            //정면을 보게 함 : 일정 시간 안내를 보여준다.
            case TutorialType.LookAhead:
                ShowLookAheadPopup();
                break;
            //그리게 함 : 원, 하트    
            case TutorialType.Drawing:
                // Step 1 matches drawIdx[0] and needs the circle time; any other drawing step,
                // here step 3, needs the heart time.
                if (curIdx == drawIdx[0]) CheckDraw(minCircleDrawTime);
                else CheckDraw(minHeartDrawTime);
                break;
            //움직이게 함
            case TutorialType.GoForward:
                CheckMove();
                break;
            //회전하게 함 : 굴리거나 회전해도 됨.
            case TutorialType.LookBack:
                CheckLookBack();
                break;
        }
    }

    /// <summary>
    /// Checks curIdx against the look-ahead, draw, move and turn indices in that order; an index
    /// outside them, such as 6 after the last step, falls back to LookAhead.
    /// </summary>
    TutorialType GetCurTutorialType()
    {
        TutorialType result = TutorialType.LookAhead;

        if (curIdx == lookAheadIdx)
        {
            result = TutorialType.LookAhead;
            return result;
        }

        foreach (var idx in drawIdx)
        {
            if (curIdx == idx)
            {
                result = TutorialType.Drawing;
                return result;
            }
        }

        foreach (var idx in goForwardIdx)
        {
            if (curIdx == idx)
            {
                result = TutorialType.GoForward;
                return result;
            }
        }

        if (curIdx == lookBackIdx)
        {
            result = TutorialType.LookBack;
            return result;
        }

        return result;
    }

    //그려라 : 선택한 색에 따라서
    void CheckDraw(float time)
    {
        // Hold time builds up across presses, so with minCircleDrawTime 0.5 a 0.3 second stroke, a
        // release, then another 0.3 second stroke passes on the second release.
        if (Input.GetMouseButtonUp(0) && curDrawTime >= time)//최소 그리기 시간보다 크기만 하면 됨
        {
            curDrawTime = 0;
            curIdx++;
            isInteractionEnd = false;
            Utils.OnTutorialStepEnd();
        }

        if (Input.GetMouseButton(0))
            curDrawTime += Time.deltaTime;
    }

    //움직여라
    void CheckMove()
    {
        // Compares squared values to skip a square root: with minMoveDistance 2 the camera must
        // end at least 2 units (squared 4) from the step's start position.
        float sqrDist = (mainCamera.transform.position - prevPos).sqrMagnitude;

        if (sqrDist >= minMoveDistance * minMoveDistance)
        {
            curIdx++;
            prevPos = mainCamera.transform.position;
            isInteractionEnd = false;
            Utils.OnTutorialStepEnd();
        }
    }

    //회전하게 해라 : 굴러라
    void CheckLookBack()
    {
        // Quaternion.Angle gives the 0 to 180 degree gap about any axis, so turning or rolling
        // both count; with minRotateAngle 90 a quarter turn passes.
        float rotGap = Quaternion.Angle(prevRotation, mainCamera.transform.rotation);

        if (Mathf.Abs(rotGap) >= minRotateAngle)
        {
            curIdx++;
            prevRotation = mainCamera.transform.rotation;
            isInteractionEnd = false;
            Utils.OnTutorialStepEnd();
        }
    }

    void ShowLookAheadPopup()
    {
        // Drawing is blocked on every frame the prompt shows and re-allowed when lookAheadShowTime
        // has passed.
        ARDrawing.isDrawingAllowed = false;

        initDeltaTime += Time.deltaTime;

        if (initDeltaTime >= lookAheadShowTime)
        {
            curIdx++;
            initDeltaTime = 0f;
            isInteractionEnd = true;
            Utils.OnTutorialStepEnd();
            ARDrawing.isDrawingAllowed = true;
        }
    }

    void OnGUI()
    {
        // Overlay of the step state and the live distance and angle gaps, drawn 1000 pixels down,
        // only when isDebug is set.
        if (!isDebug) return;
        GUILayout.BeginVertical();
        GUILayout.Space(1000);
        GUILayout.Label("<size=50><color=red>  curTutorialType:  " + curTutorialType + "</color></size>");
        GUILayout.Label("<size=50><color=red>  prevPos:  " + prevPos + "</color></size>");
        GUILayout.Label("<size=50><color=red>  curDrawTime:  " + curDrawTime + "</color></size>");
        GUILayout.Label("<size=50><color=red>  prevRotation:  " + prevRotation + "</color></size>");
        GUILayout.Label("<size=50><color=red>  curTime:  " + initDeltaTime + "</color></size>");
        float sqrDist = (mainCamera.transform.position - prevPos).sqrMagnitude;
        GUILayout.Label("<size=50><color=red>  sqrDist:  " + sqrDist + "</color></size>");
        float rotGap = Quaternion.Angle(prevRotation, mainCamera.transform.rotation);
        GUILayout.Label("<size=50><color=red>  rotAngle:  " + rotGap + "</color></size>");
        GUILayout.EndVertical();
    }
}
