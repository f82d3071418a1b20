using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleARCore;

public class PermissionManager : MonoBehaviour
{
	public static bool isAllPermisionGranted = false;

	#region Arcore
	//Request Handeling
	[Header("Request Control")]
	private AsyncTask<AndroidPermissionsRequestResult> currentRequest;
	#endregion


	#region ETC

	//PermissionCheck
	[Header("Android Permission Names")]
	[SerializeField]
	private string[] permissionNames = null;

	//Timing 관련
	Coroutine permissionCheckRoutine = null;
	[Space]
	public float lateInvokePermissionTime = 1.0f;
	float quitMethodLateInvokeTime = 0.2f;

	#endregion
	#region Private
	/// <summary>
	/// Guard: runs only one request loop at a time.
	/// </summary>
	void PermissionCheck()
	{
		if (permissionCheckRoutine != null) return;
		Debug.Log("Permission check");
		permissionCheckRoutine = StartCoroutine(RequestPermissionsRoutine());
	}
	#endregion
	#region Unity Method
	void Start()
	{
		/* 안드로이드 버전 6.0 이상일 시
		 * 접근 권한 유저에게 요청함.
		 */
		PermissionCheck();
	}
	#endregion

	#region  Requet permissions
	/*Arcore*/
	/// <summary>
	/// CheckPermission, non-blocking. I order to display 'WelcomeMessage' while checking.
	/// </summary> 
	/// 
	IEnumerator RequestPermissionsRoutine()
	{
		//종속성이 모두 체크가 되면 접근의미.
		yield return new WaitForSeconds(lateInvokePermissionTime);
		// An empty list grants nothing and leaves isAllPermisionGranted false.
		if (permissionNames == null || permissionNames.Length <= 0)
		{
			permissionCheckRoutine = null;
			yield break;
		}

		int idx = 0;
		int permissionArrayLength = permissionNames.Length;

		//Loop
		while (idx < permissionArrayLength)
		{
			//Check
			if (currentRequest == null)
			{
				//Permission isn't granted
				if (!AndroidPermissionsManager.IsPermissionGranted(permissionNames[idx]))
				{
					// RequestPermission returns at once, so the real wait happens in the polling
					// branch.
					yield return StartCoroutine(RequestPermission(permissionNames[idx]));
				}
				//이미 accept가 되어있는 경우.
				else
				{
					idx++;
				}
			}
			//수락요청 중인계.
			else
			{
				if (AndroidPermissionsManager.IsPermissionGranted(permissionNames[idx]))
				{
					idx++;
				}
			}
			yield return null;
		}

		//All of permissions are granted
		isAllPermisionGranted = true;

		//once it has confirmed that everything was accepeted, do not run the method.
		permissionCheckRoutine = null;

		Debug.Log("PermissionCheck is end");
	}

	/// <summary>
	/// Arcore Permission Handeling
	/// Check : https://developers.google.com/ar/develop/c/arcore-permissions
	/// </summary> 
	IEnumerator RequestPermission(string permissionName)
	{
		//Check request
		if (currentRequest == null)
		{
			Debug.Log("Request " + permissionName);
			// One request runs at a time; the callback clears currentRequest, which lets the loop
			// go on.
			currentRequest = AndroidPermissionsManager.RequestPermission(permissionName).ThenAction(
				(grantResult) =>
				{
					//Request Granted
					if (grantResult.IsAllGranted)
					{
						Debug.Log(permissionName + " is granted");

						currentRequest = null;
					}
					//Request Denied
					else
					{
						Debug.Log(permissionName + " reqeust denied");

						// Any denial quits the app; the loop never finishes, so the granted flag
						// stays false.
						QuitApplication();

						currentRequest = null;
					}
				});
		}
		else
		{
			Debug.Log(currentRequest.Result.PermissionNames + " is now on request.");
		}
		yield break;
	}
	#endregion

	//일정시간기다렸다가 어플 종료. (안드로이드 10이상의 Quit때문에)
	void LateInvokeQuitApplication(float time)
	{
		Invoke("QuitApplication", time);
	}

	/// <summary>
	/// Stopping the coroutines stops the permission loop if quitting does not end the process at
	/// once.
	/// </summary>
	void QuitApplication()
	{
		Application.Quit();
		StopAllCoroutines();
		permissionCheckRoutine = null;
	}
	#region Etc

	#endregion
}
