/*
 * Keeps one persistent StageManager that maps Stage values to scene names and preloads the target
 * scene with activation held back. Awake targets GPS and subscribes the Utils handlers. Start
 * either stays on GPS or waits for the permission and requirement flags before firing the
 * GPS-target-close event. That handler targets ARDrawing, starts loading, and after flashDuration
 * raises OnARSceneLoadEvent, which fades to opaque and then activates, or activates at once from
 * Splash. Each later scene switch fades the canvas back out unless the target is GPS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

//씬간 정보 저장하기 위해 Singleton
[Serializable]
public class StageInfo
{
	public Stage stage;
	public string sceneName;
}

public class StageManager : MonoBehaviour
{
	#region Singletone
	private static StageManager instance;
	public static StageManager Instance
	{
		get
		{
			return instance;
		}
	}
	#endregion
	//Stage 정보.
	Stage curStage;
	/// <summary>
	/// This is the entry that the next LoadTargetSceneAsync loads. Either SetTargetStage overload
	/// sets it.
	/// </summary>
	StageInfo targetStage;
	/// <summary>
	/// This is the pending load; its scene switches only once allowSceneActivation is set true.
	/// </summary>
	AsyncOperation curOperator;

	/// <summary>
	/// Holds the name of the scene last sent to loading, so a repeated request for it is ignored.
	/// </summary>
	string curLoadStage = string.Empty;


	[SerializeField]
	public StageInfo[] stages;

	[Header("StageDim")]
	public Canvas flashCanvas;
	/// <summary>
	/// Gives the seconds for each fade, and also the delay before OnARSceneLoadEvent is raised.
	/// </summary>
	public float flashDuration = 3.0f;
	Coroutine sceneChangeRoutine = null;

	//Active Scene
	public string CurSceneName()
	{
		return SceneManager.GetActiveScene().name;
	}

	public Stage CurStage
	{
		get { return curStage; }
	}

    /// <summary>
    /// True : GPS Scene, False : Other Scene
    /// </summary>
    public bool IsGPSScene()
    {
        // If no entry maps Stage.GPS, the comparison is against an empty name.
        if (CurSceneName().Equals(GetStageSceneName(Stage.GPS)))
            return true;

		return false;
    }

	/// <summary>
	/// The first matching entry wins; no match leaves targetStage unchanged.
	/// </summary>
	public void SetTargetStage(string sceneName)
    {
        for (int i = 0, cnt = stages.Length; i < cnt; i++)
        {
			if (stages[i].sceneName.Equals(sceneName))
			{
				targetStage = stages[i];
				return;
            }
        }
    }

	string GetStageSceneName(Stage stage)
    {
        for (int i = 0, cnt = stages.Length; i < cnt; i++)
        {
			if (stages[i].stage == stage)
				return stages[i].sceneName;
        }
		return string.Empty;
    }

	public bool SetTargetStage(Stage stage)
	{
		Debug.Log("SetTarget : " + stage);
        for (int i = 0, cnt = stages.Length; i < cnt; i++)
        {
			if(stages[i].stage == stage)
            {
				targetStage = stages[i];
				return true;
            }
        }
		return false;
	}

	public void LoadTargetSceneAsync()
	{
		Debug.Log("Scene Load: " + targetStage.sceneName);
		//Fade이 완전히 완료되지 않았음에도 불구하고 계속 로드를 할때.
		if (curLoadStage.Equals(targetStage.sceneName) || CurSceneName().Equals(GetStageSceneName(Stage.ARDrawing)))
			return;
		
		curLoadStage = targetStage.sceneName;

		//Async level Load
		curOperator = SceneManager.LoadSceneAsync(targetStage.sceneName);
		// The scene loads in the background but stays inactive until a later step sets this true.
		curOperator.allowSceneActivation = false;
	}

	public void AllowLoadedSceneActivation()
	{
		//Check loading GPS Finding
		if (curOperator != null)
		{
			Debug.Log("Activation TRUE");
			curOperator.allowSceneActivation = true;
			sceneChangeRoutine = null;
		}
	}

	private IEnumerator WaitUntilPreCheckEnd()
    {
		// Checks both static flags every frame until they are true.
		UnityEngine.WaitUntil waitUntilMethodRunning = new WaitUntil(() => PermissionManager.isAllPermisionGranted&&EssentialRequirementManager.isAllFunctionActive);
		yield return waitUntilMethodRunning;

		Debug.Log("GPS INVOKE IN STAGE MANAGER");
		// The flag is shared with Test.GoToARScene, so only the first caller fires the event.
		if(Utils.isGPSTargetCloseEventCalled == false)
        {
			Utils.OnGPSTargetCloseEvent();
			Utils.isGPSTargetCloseEventCalled = true;
        }


		if(curOperator != null)
        {
			curOperator.allowSceneActivation = true;
        }

	}

	IEnumerator FlashEffect(float flashDur, float startAlpha, float endAlpha)
	{

		// Without a canvas the fade ends at once, and activation follows immediately.
		if (!flashCanvas) yield break;

		CanvasGroup flashCanvasGroup = flashCanvas.GetComponent<CanvasGroup>();


		float alpha = startAlpha;

		flashCanvas.enabled = true;

		flashCanvasGroup.alpha = alpha;

		float dTime = 0.0f;
		while (dTime < flashDur)
		{
			// For example, with flashDur 3, startAlpha 0 and endAlpha 1, dTime 1.5 gives alpha
			// 0.5.
			alpha = Mathf.Lerp(startAlpha, endAlpha, dTime / flashDur);
			flashCanvasGroup.alpha = alpha;
			dTime += Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}

		// A fade to 1 leaves the canvas enabled and covering the screen until the next scene's
		// fade-out.
		if (endAlpha == 0)
		{
			flashCanvas.enabled = false;
		}

		//한프레임 쉬고 갈게.
		yield return new WaitForEndOfFrame();
	}

	IEnumerator WaitActivationBeforeFlash(float flashDur, float startAlpha, float endAlpha)
    {
		// The screen is covered before the scene switches.
		yield return StartCoroutine(FlashEffect(flashDur, startAlpha, endAlpha));

		//이전 문이 열렸다면
		curOperator.allowSceneActivation = true;
		sceneChangeRoutine = null;
	}

	void SetUtilMethods()
    {
		// Subscribed once, by the instance that is kept; a duplicate returns from Awake before this.
		Utils.OnGPSTargetCloseEvent += () =>
		{
			//GPS에서 AR 씬으로 갓을 때만 호출해잇자.
			if(targetStage.stage != Stage.ARDrawing)
            {
				// Loading starts only when ARDrawing is not already the target.
				SetTargetStage(Stage.ARDrawing);
				LoadTargetSceneAsync();
            }

			StartCoroutine(WaitARSceneInvoke(flashDuration));
		};


		// Outside the Splash scene, the screen fades to opaque before activation; from Splash, the
		// scene activates at once.
		Utils.OnARSceneLoadEvent += () =>
		{
			//이전 문이 열렸다면
			if (SceneManager.GetActiveScene().name != "Splash")
				sceneChangeRoutine = StartCoroutine(WaitActivationBeforeFlash(flashDuration, 0f, 1f));
			else//최초 진입
			{
				curOperator.allowSceneActivation = true;
				sceneChangeRoutine = null;
			}
		};
	}

	IEnumerator WaitARSceneInvoke(float time)
    {
		yield return new WaitForSeconds(time);
		Utils.OnARSceneLoadEvent();
	}

	void Awake()
	{
		SetTargetStage(Stage.GPS);

		//다음 Scene의 활성화 여부.
		curOperator = new AsyncOperation();

		//Stage 정보 정의하기
		if (!instance)
		{
			instance = this;
			DontDestroyOnLoad(this);
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			if (instance != this)
			{
				// Only the component is destroyed. Returning skips the handler subscriptions, so
				// the kept instance holds them once.
				DestroyImmediate(this);
				return;
			}
		}
		
		SetUtilMethods();
		SceneManager.activeSceneChanged += ActiveSceneChanged;
	}

    private void ActiveSceneChanged(Scene arg0, Scene arg1)
    {
        // The new scene fades from opaque to clear, except when the target is GPS.
        if(targetStage.stage != Stage.GPS)
        StartCoroutine(FlashEffect(flashDuration, 1f, 0));
    }

    void Start()
	{
		//첫접속시.
		int wasClosed = Utils.GetPlayerPrefsInt(Utils.wasDistanceClosedPrefsKey);

		Debug.Log("wasClosed? " + wasClosed);
		// A stored 0 keeps the GPS target. Any other value waits for the checks and then starts
		// the AR flow, and 1 is written back.
		if (wasClosed == 0)
		{
			SetTargetStage(Stage.GPS);
		}
		else //그 이후 접속
		{
			//플래그 바꾸기
			wasClosed = 1;
			StartCoroutine(WaitUntilPreCheckEnd());
			Utils.SetPlayerPrefs(Utils.wasDistanceClosedPrefsKey, wasClosed);
		}

		//슬립모드 비활성화.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private void Update()
	{
		
		// Android's back button reports as Escape, so it quits the app.
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	void OnApplicationQuit()
	{
		// Since StageManager may be used by GPS testcode or somewhere else, write.
		Destroy(instance);
		Destroy(flashCanvas);
	}
}
