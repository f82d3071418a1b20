using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupWindow : MonoBehaviour
{
	//Window title
	[SerializeField]
	private GameObject mainPanel = null;
	public Text windowTitle;

	//Refresh Button
	[Header("Refresh Type")]
	public Button refreshButton;
	//Invoke on refresh button
	Coroutine lateInvokeRoutine = null;

	//Confirm Type
	[Header("Confirm Type")]
	public Button confirmButton;
	public Button cancleButton;



	//Event done timer
	public float lateInvokeTime = 0.2f;


	//팝업 초기 비활성
	private void OnEnable()
	{
		// Starts hidden every time the object is enabled.
		mainPanel.SetActive(false);
	}

	public void SetPopupWindowEnable(bool val)
	{
		mainPanel.SetActive(val);
		// Closing cancels a pending refresh, so its event never fires.
		if (!val)
		{
			if (lateInvokeRoutine != null)
			{
				StopCoroutine(lateInvokeRoutine);
				lateInvokeRoutine = null;
			}
		}
	}

	public bool IsPopupWindowDisplayed()
	{
		if (mainPanel == null) return false;
		return mainPanel.activeSelf;
	}

	//refreshType 시 이용됨.
	/// <summary>
	/// Change the title of popup window.
	/// </summary>
	public void SetPopupWindow(string title = null, UnityEvent refreshEvent = null)
	{
		//Pop up menu title
		if (!string.IsNullOrEmpty(title))
		{
			windowTitle.text = title;
		}

		//Popup menu event process
		//Refresh Type
		if (refreshEvent != null)
		{
			refreshButton.onClick.RemoveAllListeners();
			// Replaces earlier listeners, so only the latest refresh event runs. A null
			// refreshEvent keeps the old listener.
			refreshButton.onClick.AddListener(() => DoLateInvokeOnRefresh(lateInvokeTime, refreshEvent));
		}
	}

	//LateInvoke
	void DoLateInvokeOnRefresh(float time, UnityEvent refreshEvent)
	{
		// Ignores repeated taps while a refresh is waiting.
		if (lateInvokeRoutine != null) return;

		lateInvokeRoutine = StartCoroutine(LateInvokeRefreshEvent(time, refreshEvent));
	}

	IEnumerator LateInvokeRefreshEvent(float time, UnityEvent refreshEvent)
	{
		// Hides the popup first. Calling SetPopupWindowEnable(false) here does not stop this
		// coroutine, because lateInvokeRoutine is assigned only after the first yield.
		SetPopupWindowEnable(false);
		yield return new WaitForSeconds(time);

		refreshEvent.Invoke();
		lateInvokeRoutine = null;
	}
}
