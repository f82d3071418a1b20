using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EssentialRequirementManager : MonoBehaviour {
	/// <summary>
	/// Static, so other scripts can check it. It is only set to true once network and location both
	/// pass.
	/// </summary>
	public static bool isAllFunctionActive = false; //모든 조건이 갖춰지기 전까지 기능은 비활성화 되어 있게 한다.
	public GPSManager gpsManager;

	enum RequirementType { Data, Location, AllFunctionActive }

	bool isLocationActive;
	bool isNetworkActive;

	public PopupManager popupManager;
	
	[Header("Location")]
	string locationOffAlert = "Turn on device Location";
	
	[Header("Network")]
	string dataOffAlert = "Connect to network";

	void Start () {
		Screen.fullScreen = true; //UI창이 꽉 차 보이도록 UI창을 크게 설정한다.
		StartCoroutine(CheckAllPermissionGranted());
		// Both coroutines start together. The requirement check waits until the permission
		// coroutine's network check succeeds.
		StartCoroutine(CheckAllRequirementActive());
	}

	IEnumerator CheckAllPermissionGranted()
	{
		WaitUntil pGranted = new WaitUntil(() => PermissionManager.isAllPermisionGranted); //퍼미션을 모두 결정할 때 까지 대기
		yield return pGranted;
		CheckNetworkConnectivity(); //인터넷 연결 체크
	}

	IEnumerator CheckAllRequirementActive()
	{
		WaitUntil isLocateActivated = new WaitUntil(() => isLocationActive);
		WaitUntil isDataActivated = new WaitUntil(() => isNetworkActive);

		// Location is checked only after the network is up, and GPS starts only after both pass.
		yield return isDataActivated; //네트워크가 연결되면 실행 : 네트워크에 연결되지 않으면 대기
		CheckGPSEnabled();
		yield return isLocateActivated;

		isAllFunctionActive = true; //activited all Function

		Debug.Log("StartLocation");

		gpsManager.StartLocationServiceRoutine();
	}
	
	void CheckNetworkConnectivity()
	{
		// Outside an Android activity the check is skipped, leaving isNetworkActive false, so
		// location tracking never starts.
		if (Utils.UnityActivity == null) //유니티 액티비티가 없으면 네트워크 검사를 하지 않는다.
			return;

		using (var connectivityManager = new AndroidJavaClass("android.net.ConnectivityManager"))
		{
			AndroidJavaObject connectivity_service = Utils.UnityActivity.Call<AndroidJavaObject>("getSystemService", "connectivity");
			bool isConnected = false;

			using(AndroidJavaObject active_network = connectivity_service.Call<AndroidJavaObject>("getActiveNetworkInfo"))
			{
				// No active network: show the alert and stop here; the popup's confirm button runs
				// the check again.
				if (active_network == null) //연결되어 있지 않다.
				{
					isNetworkActive = false;
					SetPopupWindowActive(RequirementType.Data);
					return;
				}
				else
					isConnected = active_network.Call<bool>("isConnectedOrConnecting");
			}
			isNetworkActive = isConnected;
		}
		
		if (isNetworkActive == false) SetPopupWindowActive(RequirementType.Data); //연결되지 않으면 알림 창을 띄운다.
	}

	void CheckGPSEnabled()
	{
		// Reads only the system location switch, not the app's permission.
		isLocationActive = Input.location.isEnabledByUser;
		if(isLocationActive == false)
			SetPopupWindowActive(RequirementType.Location);	
	}

	/// <summary>
	/// 조건에 맞는 알림 창을 띄우고, 확인 버튼을 누르면 해당 조건을 다시 검사한다.
	/// </summary>
	/// <param name="requirementType">확인할 조건의 종류</param>
	void SetPopupWindowActive(RequirementType requirementType)
	{
		//스크립트에서 동작할 수 있게함
		UnityEvent onConfirm = new UnityEvent();
		// Each popup's confirm button re-runs just its own check, which shows a new popup if the
		// condition still fails.
		switch (requirementType)
		{
			case RequirementType.Data:
				//확인 시 네트워크 연결을 다시 검사한다.
				onConfirm.AddListener(() =>
				{
					CheckNetworkConnectivity();
				});
				popupManager.Initiate(dataOffAlert, onConfirm);

				break;
			case RequirementType.Location:
				//확인 시 위치 사용 여부를 다시 검사한다.
				onConfirm.AddListener(() =>
				{
					CheckGPSEnabled();
				});
				popupManager.Initiate(locationOffAlert, onConfirm);

				break;
			case RequirementType.AllFunctionActive:
				break;
		}
	}

	void OnApplicationQuit()
	{
		StopAllCoroutines();
	}
}
