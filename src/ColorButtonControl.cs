using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorButtonControl : MonoBehaviour
{
    public ARDrawing drawer; //그림이 AR공간에 실질적으로 그려지게 하는 부분(선 시작점, 끝점de 지정 )

    ColorChangeButton[] colorButtons; //하위 계층에 있는 색 변경 버튼들 배열   
    public RectTransform clickZone; //라인 색상 메뉴바의 범위

    //애니메이션
    bool isMenuShow;
    Coroutine moveRoutine = null;

    Button button;
    public Image targetColorImage;

    public Image backImage;

    public bool IsMenuShow
    {
        get { return isMenuShow; }
    }

    /* 1.시간에 이동할 거리 지정
       2.이동을 애니메이션할 코루틴의 기본값 : 이동할 총 시간, 어느 정도 이동 시킬 건지, 애니메이션의 방향값(올라오는지, 내려가는지)      
   */
    public float moveTime = 0.3f;
    public float moveDistance = 128f;

    void Awake()
    {
        button = GetComponent<Button>();
        colorButtons = GetComponentsInChildren<ColorChangeButton>(true); //비활성 오브젝트를 포함한 하위 색 변경 버튼 반환     
        SetEnableButtons(false);
        SetActiveButtonObjects(false);

        //첫번째(흰색) 버튼 제외하고 숨기기
        for (int i = 1; i < colorButtons.Length; ++i)
        {
            colorButtons[i].GetComponent<CanvasGroup>().alpha = 0;
            colorButtons[i].SetSiblingIndex();
        }
    }

    void Start()
    {
        //버튼 배열에 receiver지정
        foreach (var button in colorButtons)
        {
            button.SetReceiver(drawer);

            button.button.onClick.AddListener(() =>
            {
                //버튼에 따라서 회전 중앙에 버튼의 그림을 덮어 씌운다.
                targetColorImage.color = button.color;
            });

            //클릭하면 선 색을 전환하게 하는 버튼
            button.AddOnClickEvent();

            button.button.onClick.AddListener(() =>
            {
                PlayMenuDisappear();             //선의 색을 결정한 후에 메뉴바가 사라지게 설정.
            });
        }
    }

    void Update()
    {
        if (isMenuShow == false) return;
        CheckOutsideClick();
    }

    void CheckOutsideClick()
    {
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
        {

            Vector2 pos = Input.mousePosition;
            #if UNITY_ANDROID
            pos = Input.GetTouch(0).position;
            #endif
            if (RectTransformUtility.RectangleContainsScreenPoint(clickZone, pos) == false)
            {
                PlayMenuDisappear();
            }
        }
    }

    public void PlayMenuShow()
    {
        if (isMenuShow == true) return;
        if (moveRoutine == null)
            moveRoutine = StartCoroutine(AnimateMenu(-moveDistance, moveTime, true));
    }
    public void PlayMenuDisappear()
    {
        if (isMenuShow == false) return;
        if (moveRoutine == null)
            moveRoutine = StartCoroutine(AnimateMenu(moveDistance, moveTime, false));
    }

    public void UpdateColorButtonOrder()
    {
        colorButtons = GetComponentsInChildren<ColorChangeButton>();
        for (int i = 0; i < colorButtons.Length; ++i)
            colorButtons[i].SetSiblingIndex();
    }

    void SetEnablePivotButton(bool val)
    {
        if (!button) button = GetComponent<Button>();
        button.enabled = val;
    }

    void SetEnableButtons(bool val)
    {
        for (int i = 0, len = colorButtons.Length; i < len; ++i)
            colorButtons[i].SetEnableButton(val);
    }

    void SetActiveButtonObjects(bool val)
    {
        for (int i = 0, len = colorButtons.Length; i < len; ++i)
            colorButtons[i].gameObject.SetActive(val);
     }

    /// <summary>
    /// 색 버튼 메뉴가 펼쳐지거나 접히는 것을 애니메이션 효과로 설정.
    /// </summary>
    IEnumerator AnimateMenu(float height, float totalDuration, bool isShow)
    {
        int len = colorButtons.Length;
        SetEnableButtons(false);
        targetColorImage.enabled = false;
        backImage.enabled = false;

        if (!isShow)
        {
            for (int i = len - 1; i >= 0; --i)
                yield return StartCoroutine(AnimateChildMenu(i, height, totalDuration / len, isShow));

            UpdateColorButtonOrder();
            SetActiveButtonObjects(false);
            backImage.enabled = true;
        } 
        else
        {
            SetActiveButtonObjects(true);
            for (int i = 0; i < len; ++i)
                yield return StartCoroutine(AnimateChildMenu(i, height, totalDuration / len, isShow));

            SetEnableButtons(true);
        }

        isMenuShow = isShow;
        moveRoutine = null;
        SetEnablePivotButton(!isShow);
        targetColorImage.enabled = true;
    }

    IEnumerator AnimateChildMenu(int targetIdx, float moveDistance, float duration, bool isShow)
    {
        if (colorButtons.Length < targetIdx) yield break;

        float delta = 0;
        RectTransform targetTransform = colorButtons[targetIdx].GetComponent<RectTransform>();
        Vector3 curPos = targetTransform.anchoredPosition;

        if (isShow) curPos.y = moveDistance * targetIdx;
        else curPos.y = -moveDistance * targetIdx;

        targetTransform.anchoredPosition = curPos;
        float startY = curPos.y;

        while (delta < duration)
        {
            delta += Time.deltaTime;

            curPos.y = startY + moveDistance * (delta / duration);

            if (isShow)
            {
                curPos.y = Mathf.Clamp(curPos.y, startY + moveDistance, startY);
            }
            else
            {
                curPos.y = Mathf.Clamp(curPos.y, startY, startY + moveDistance);
            }

            targetTransform.anchoredPosition = curPos;

            if (delta >= duration / 5) //보여지거나 사라지거나 마지막에 변화가 온다.
            {
                if (isShow)
                    colorButtons[targetIdx].GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0, 1, delta / duration);
                else
                    colorButtons[targetIdx].GetComponent<CanvasGroup>().alpha = Mathf.Lerp(1, 0, delta / duration);
            }

            yield return null;
        }
    }
}
