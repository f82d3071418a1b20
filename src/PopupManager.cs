using UnityEngine;
using UnityEngine.Events;

public class PopupManager : MonoBehaviour
{
	[Header("Window")]
	public PopupWindow popupWindow;

	/// <summary>
	/// 팝업 창에 관련된 event 처리 및 제목변경.
	/// </summary> 
	public void Initiate(string title = null, UnityEvent refreshEvent = null)
	{
		//아무것도 없음.
		if (popupWindow == null) return;

		//새로운 Event와 UI Process
		popupWindow.SetPopupWindow(title, refreshEvent);
		// The title and event must be set before showing, since showing reuses the previous
		// listeners.
		popupWindow.SetPopupWindowEnable(true);
	}

    /// <summary>
    /// 현재 팝업창이 활성되어있는지 여부.
    /// </summary>
    public bool IsPopupDisplaying()
    {
		// Without a window, a popup never counts as shown.
		if (popupWindow == null) return false;

		return popupWindow.IsPopupWindowDisplayed();
	}
}
