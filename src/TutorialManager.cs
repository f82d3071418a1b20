using UnityEngine;
using UnityEngine.UI; 

public class TutorialManager : MonoBehaviour
{
	[Header("Inside 30m")]
	public Tutorial guideMainPanel; //튜토 리얼의 기본은 이 변수에서 결정 된다.

	[Space]
	[SerializeField] 
	public LanguageImages[] guideImages;
    [SerializeField]
    public LanguageImages[] guideTitles;
	[SerializeField] public LanguageImages[] skipButtonImages;

	int curIdx; //튜토리얼을 보여주는 인덱스

	bool isTutorialShouldActive;
	Utils.voidMethod onTutorialStepEnd, onSessionIsTracking;

	void Awake()
	{
		// These subscribe to static events and are unsubscribed in OnDestroy.
		Utils.OnTutorialStepEnd += onTutorialStepEnd = () => // 튜토리얼 한 단계가 끝나면 다음 단계로 넘어 간다.
		{
			MoveToNextStep();
		};

		Utils.OnSessionIsTracking += onSessionIsTracking = () =>
        {
            // Decided only once the AR session reports tracking, then cleared, so the tutorial
            // runs on the first launch only.
            isTutorialShouldActive = Utils.GetAppIsFirstOpen(); //앱을 처음 실행한 경우에만 튜토리얼을 보여준다.
            Utils.SetAppIsNotFirstOpen();
        };
	}

	void OnDestroy()
	{
		Utils.OnTutorialStepEnd -= onTutorialStepEnd;
		Utils.OnSessionIsTracking -= onSessionIsTracking;
	}

	void Start()
	{
		Initiate();
    }

    void Update()
    {
        if (isTutorialShouldActive == false) return;
        // Activation waits for Update so it runs on the main loop after the tracking event has
        // fired.
        SetActiveTutorial(true);
        isTutorialShouldActive = false;
    }

	void Initiate()
	{
        curIdx = 0; //0번째 요소부터 시작하게 한다.
	}

	public void SetActiveTutorial(bool val)
	{
		// Repeated calls with the same state return early, so no duplicate active or deactive
		// events are raised.
		if (guideMainPanel.gameObject.activeSelf == val) return;
					
		int curLanguage = LocalizingManager.CurLanguage;
		curIdx = 0; //다시 할당한다. SetActiveTutorial() 함수가 실행될 때마다 할당 됨.


        guideMainPanel.Initiate(guideTitles[curLanguage].images[curIdx], guideImages[curLanguage].images[curIdx], 
			skipButtonImages[curLanguage].images[0]);

		guideMainPanel.SetTutorialActive(val);



		if(val) Utils.OnTutorialActive(); //이벤트를 부여함  - 가이드를 설정함.
		else Utils.OnTutorialDeactive();
	}

	void MoveToNextStep()
	{
		int curLanguage = LocalizingManager.CurLanguage;
		curIdx++;

        // Step count comes from language 0's title array, so every language needs at least as many
        // images as that.
        if (curIdx >= guideTitles[0].images.Length)
			SetActiveTutorial(false);

		guideMainPanel.Initiate(guideTitles[curLanguage].images[curIdx], guideImages[curLanguage].images[curIdx],
			skipButtonImages[curLanguage].images[0]);
    }

	private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            //포커스를 얻으면 튜토리얼 종료
            SetActiveTutorial(false);
        }

        // Losing or regaining focus also marks the app as opened, so a first launch interrupted
        // before tracking skips the tutorial.
        if (Utils.GetAppIsFirstOpen())
        {
            Utils.SetAppIsNotFirstOpen();
        }
	}
}
