/*
 * Starts the target scene loading in the background once PermissionManager,
 * EssentialRequirementManager and GPSManager all report ready. It then allows the loaded scene to
 * activate after a splash delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using GoogleARCore;
using System.Collections.Generic;

public class Loader : MonoBehaviour 
{
	void Awake() 
	{
    }

	public void GoToGPSScene()
	{
		LoadAsync();
		PlayerPrefs.DeleteAll();
	}
    void Start()
    {
		StartCoroutine(CheckPreCheckupsEnd());
    }

    private void Update()
    {
		// 앱 권한 체크
		if (Session.Status == SessionStatus.ErrorPermissionNotGranted)
		{
			// Quits when the ARCore session reports that the permission was not granted.
			Application.Quit();
			return;
		}
    }

    Coroutine loadRoutine;
	public float splashTime = 2f;

	void LoadAsync()
	{
		// The loadRoutine guard lets only one load run when both GoToGPSScene and
		// CheckPreCheckupsEnd call this.
		if(loadRoutine != null) return;
		// Run Async
		StageManager.Instance.LoadTargetSceneAsync();
		loadRoutine = StartCoroutine(WaitSceneInvokeUntilSplashEnd());
	}

    IEnumerator CheckPreCheckupsEnd()
    {
        yield return new WaitUntil(()=> PermissionManager.isAllPermisionGranted 
            && EssentialRequirementManager.isAllFunctionActive 
            && GPSManager.IsGPSTargetSelected);
        Debug.Log("Load Async");
        LoadAsync();
    }


    IEnumerator WaitSceneInvokeUntilSplashEnd(AsyncOperation asyncOperation)
	{
		yield return StartCoroutine(Splash(splashTime));

		asyncOperation.allowSceneActivation = true;
		while(!asyncOperation.isDone) yield return null;
	}

	IEnumerator WaitSceneInvokeUntilSplashEnd()
	{
		yield return StartCoroutine(Splash(splashTime));

		Debug.Log("AllowLoadedSceneActivation");
		StageManager.Instance.AllowLoadedSceneActivation();

		// Cleared so a later LoadAsync call can start another load.
		loadRoutine = null;
	}

	IEnumerator Splash(float time)
	{
		yield return new WaitForSeconds(time);
	}

	private void OnApplicationQuit()
	{
		loadRoutine = null;
		StopAllCoroutines();
	}
}
