/*
 * Holds one stroke color for a menu button: after SetReceiver and AddOnClickEvent, a click sends
 * the color to the receiver and moves the button to the top of its parent's child order, while Idx
 * keeps the sibling index captured by the last SetSiblingIndex call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ColorChangeButton : MonoBehaviour {
    public Color color; //버튼의 색 :  수정가능
    ARDrawing receiver; //그림의 도식자.
    public Button button;

    int idx;
    public int Idx
    {
        get { return idx; }
    }

    void Awake()
    {
        // button attributes
        if (!button) button = GetComponent<Button>();
    }

    public void SetReceiver(ARDrawing drawing) { //ColorButtonControl에서 사용함 : ARDrawing을 통해 선 색을 전환
        receiver = drawing;
    }

    public void AddOnClickEvent()
    {
        if (!button) button = GetComponent<Button>();

        // SetReceiver must run before the first click, since this listener calls into receiver
        // without checking it.
        button.onClick.AddListener(() =>
        {
            receiver.SetStrokeColor(color);
            SetAsFirstSibling();
        });
    }

    public void SetEnableButton(bool val)
    {
        if (!button) button = GetComponent<Button>();
        button.enabled = val;
    }

    public void SetSiblingIndex()
    {
        // Idx is only refreshed here, so it can lag behind the real order after a click.
        idx = gameObject.transform.GetSiblingIndex();
    }

    public void SetAsFirstSibling()
    {
        gameObject.transform.SetAsFirstSibling();
    }
}
