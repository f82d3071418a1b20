/*
 * Plays pen-drawing animations on several pivots placed at the camera, driven by the Utils pen
 * events. Awake adds an AnimationEvent at targetFrame to endAnimator's clip. That event calls
 * PenEndingAnimation, whose listener turns the pivots off, flashes the image and clears the paths
 * after flashTime. OnPenAnimationEnd is raised afterwards. OnEnable and OnDisable raise the start
 * and end events unless the close event has fired.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PenAnimationControl : MonoBehaviour
{
	[Header("Flash")]
	public Image flashImage;
	public Color flashColor = Color.white;
	public float flashTime = 0.2f;

	[Header("Animation")]
	public Camera animationCamera;

	public GameObject topPivot;

	private string animationName = "Take 001";
	public float targetFrame;
	public Animator endAnimator;
	private PenEndingAnimation endAnimController;
	public GameObject[] animationPivots;

	private PathDrawing[] pathDrawers;
	private Animator[][] penAnimators;
	private string animationAllowedPrefKey = "AnimationActivationAllowed";
	public string AnimationAllowedPrefKey { get { return animationAllowedPrefKey;  } }

	public GPSIndicatorControl receiver;
	Utils.voidMethod onPenAnimationStart, onPenAnimationEnd, onPenAnimationExit;

	void Awake() 
	{
		// The handlers added below are removed in OnDestroy.
		if(this == null || gameObject == null) return;
		Utils.OnPenAnimationStart += onPenAnimationStart = () => 
		{
			SetAnimationActive(true);
		};

		Utils.OnPenAnimationEnd += onPenAnimationEnd = () => 
		{
			topPivot.SetActive(false);
		};

		Utils.OnPenAnimationExit += onPenAnimationExit = ()=>
		{
			// Stores -1 under animationAllowedPrefKey.
			Utils.SetPlayerPrefs(animationAllowedPrefKey, -1);
		};

		// Unity animation events call methods on components of the Animator's GameObject, so the
		// receiver component is added there at runtime.
		if(endAnimator) endAnimController = endAnimator.gameObject.AddComponent<PenEndingAnimation>();

		int len = animationPivots.Length;
		pathDrawers = new PathDrawing[len];
		penAnimators = new Animator[len][];
		for(int i = 0; i < len; i++) 
		{
			pathDrawers[i] = animationPivots[i].GetComponentInChildren<PathDrawing>();
			penAnimators[i] = animationPivots[i].GetComponentsInChildren<Animator>();
		}

		var clipInfo = endAnimator.GetCurrentAnimatorClipInfo(0);

		endAnimController.endingEvent.AddListener(() => 
		{
			SetAnimationActive(false);
		});

		var evt = new AnimationEvent();
		evt.functionName = endAnimController.MethodName;
		// Converts the frame to clip seconds; e.g. frame 120 at 30 fps fires at 4 s.
		evt.time = targetFrame / clipInfo[0].clip.frameRate;
		evt.intParameter = 0;
		clipInfo[0].clip.AddEvent(evt);
		Debug.Log("8");
	}

	void OnEnable() 
	{
		if(Utils.isGPSTargetCloseEventCalled) return;
		Utils.OnPenAnimationStart();

		// Only the camera's yaw is kept, so the pivot stays level while facing the camera's
		// heading.
		Quaternion q = animationCamera.transform.rotation;
		q.eulerAngles = new Vector3(0,q.eulerAngles.y,0);

		transform.localPosition = animationCamera.transform.position;
		transform.localRotation = q;

		Utils.OnPenAnimationStart();
	}

	void OnDestroy()
	{
		Utils.OnPenAnimationStart -= onPenAnimationStart;
		Utils.OnPenAnimationEnd -= onPenAnimationEnd;
		Utils.OnPenAnimationExit -= onPenAnimationExit;
	}

	void OnDisable()
	{
		if(Utils.isGPSTargetCloseEventCalled) return;
		Utils.OnPenAnimationEnd();

		flashImage.enabled = false;
		StopAllCoroutines();
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so this object's subscribed handlers still
	/// respond to the two events raised below.
	/// </summary>
	public void DestroyAnimationObjects()
	{
		foreach (var item in animationPivots) Destroy(item);
		Destroy(endAnimator.gameObject);
		Destroy(this.gameObject);
		Utils.OnPenAnimationEnd();
		Utils.OnPenAnimationExit();
		receiver.penAnimationController = null;
	}

	public void SetAnimationActive(bool val)
	{
		int len = pathDrawers.Length;
		// The first pivot's animator count is used for every pivot, so each pivot needs at least
		// that many animators.
		int len2 = penAnimators[0].Length;
		if(val)
		{
			for(int i = 0; i < len; i++) 
			{
				for(int j = 0; j < len2; j++) 
				{
					penAnimators[i][j].Play(animationName, 0, 0);
				}
			}
			endAnimator.Play(animationName, 0, 0f);
		}
		else
		{
			StartCoroutine(DoFlashImage(flashTime));
			StartCoroutine(LateResetPathDrawing(flashTime));
		}
		foreach(var item in animationPivots) item.SetActive(val);
	}

	System.Collections.IEnumerator DoFlashImage(float duration)
	{
		float delta = 0f;
		// delta starts at 0, so endTime equals duration.
		float endTime = delta + duration;
		Color curColor = flashColor;
		flashImage.color = flashColor;
		flashImage.enabled = true;

		while(delta <= endTime)
		{
			// Fades from 1 to 0 over duration.
			curColor.a = Mathf.Lerp(1f, 0f, delta / endTime);
			flashImage.color = curColor;
			delta += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		flashImage.enabled = false;
	}

	System.Collections.IEnumerator LateResetPathDrawing(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		int len = pathDrawers.Length;
		for(int i = 0; i < len; i++) 
		{
			pathDrawers[i].LineRenderer.positionCount = 0;
		}
		// Raised after the paths are cleared; its handlers hide topPivot and restore the GPS UI
		// panels.
		Utils.OnPenAnimationEnd();
	}
}
