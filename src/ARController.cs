using GoogleARCore;
using UnityEngine;

/// <summary>
/// Tracks the ARCore session status so that reactions run only when it changes, not every frame.
/// </summary>
public class ARController : MonoBehaviour
{
	private SessionStatus prevSessionStatus;

	void Start()
	{
		prevSessionStatus = Session.Status;
	}

	void Update()
	{
		UpdateApplicationLifecycle();
	}

	void OnApplicationFocus(bool focus)
	{
		// Losing focus counts the same as quitting for marking the app as already opened.
		if (focus == false)
		{
			Utils.SetAppIsNotFirstOpen();
		}
	}

	void OnApplicationQuit()
	{
		Utils.SetAppIsNotFirstOpen();
	}

	private void UpdateApplicationLifecycle()
	{
		// Exit the app when the 'back' button is pressed.
		if (Input.GetKey(KeyCode.Escape))
		{
			DoQuit();
		}

		// Acting only on a status change means the sleep timeout is set and the tracking events
		// fire once per transition.
		if (prevSessionStatus != Session.Status)
		{
			prevSessionStatus = Session.Status;

			if (Session.Status != SessionStatus.Tracking)
			{
				// If we are not currently Tracking, allow the device to sleep after a short timeout.
				int SLEEP_TIMEOUT = 15;
				Screen.sleepTimeout = SLEEP_TIMEOUT;

				Utils.OnSessionLostTracking();
			}
			else
			{
				// If we are currently Tracking, prevent the device from sleeping.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;

				Utils.OnSessionIsTracking();
			}
		}
	}

	private void DoQuit()
	{
		Application.Quit();
	}
}
