using UnityEngine;
using UnityEngine.UI;

public class CursorControl : MonoBehaviour
{
    public bool isGUI;
    public GameObject cursorPivot;
    public GameObject cursorObject; //색상 선택 옆에 원형등을 만들고 있으며, 이에 대한 오브젝트

    public Vector3 offset; //GUI를 따라 offset값도 설정한다.

    [Header("ButtonImage")]
    public Image targetImage; //커서가  On또는 Off을 나타낸다.
    public Sprite cursorOnSprite;
    public Sprite cursorOffSprite;

    /// <summary>
    /// Both flags start true, so the cursor is in use until the user toggles it off.
    /// </summary>
    bool isCursorActivated = true;
    /// <summary>
    /// Holds the user's last toggle choice so SetAsPrevCursorActivation can restore it after a
    /// temporary override through IsCursorActivated.
    /// </summary>
    bool savedCursorActivated = true;
    public bool IsCursorActivated
    {
        set { isCursorActivated = value; }
    }

    void Start()
    {
        SetCursorObjectActive(false);
    }

    public void SetAsPrevCursorActivation()
    {
        isCursorActivated = savedCursorActivated;
    }

    /// <summary>
    /// 커서 사용 여부를 토글하고 버튼 이미지를 바꾼다.
    /// </summary>
    public void SetCursorEnableActivation()
    {
        isCursorActivated = !isCursorActivated;
        // Only a user toggle updates the saved value; the IsCursorActivated setter leaves it
        // alone.
        savedCursorActivated = isCursorActivated;

        if (isCursorActivated)
        {
            targetImage.sprite = cursorOnSprite; //On일 때 옆에 원형 UI창을 준다.
        }
        else
        {
            targetImage.sprite = cursorOffSprite;  //Off 일 때 옆에 원형 UI창을 준다.
        }
    }

    /// <summary>
    /// 커서가 활성화되어 있으면 val에 따라 보이게 하고, Off이면 항상 숨긴다.
    /// </summary>
    public void SetCursorObjectActive(bool val)
    {
        // When the cursor is off, any request to show it is ignored and a visible cursor is
        // hidden.
        if (!isCursorActivated)
        {
            if (cursorObject.activeSelf) cursorObject.SetActive(false);
            return;
        }

        if (cursorObject)
            cursorObject.SetActive(val);
    }

    public void SetCursorPosition(Vector3 pos)
    {
        if (isGUI)
        {
            // GUI cursors live in screen space, so the world point is projected through the main
            // camera before the offset is added.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
            cursorPivot.transform.position = screenPos + offset;
        }
        else
        {
            cursorPivot.transform.position = pos + offset;
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // On regaining focus the cursor is hidden until the next position update shows it again.
        if (focus) SetCursorObjectActive(false);
    }
}
