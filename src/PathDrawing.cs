/*
 * Traces targetTransform into the LineRenderer once layer 0 of targetAnimator passes 1% normalized
 * time. It takes a point every positionUpdateTerm seconds for about maxUpdateTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathDrawing : MonoBehaviour
{
	public Transform targetTransform;
	public Animator targetAnimator;
	private LineRenderer lineRenderer;
	private Coroutine pathUpdateRoutine;
	public float maxUpdateTime = 15f;
	public float positionUpdateTerm = 0.1f;
	public Vector3 offset = Vector3.zero;
	private Vector3[] pointbuffer = new Vector3[100];
	/// <summary>
	/// Spare slots added when pointbuffer grows.
	/// </summary>
	private int buffer = 50;

	public LineRenderer LineRenderer { get { return lineRenderer; } }

	void Inititate()
	{
		lineRenderer = gameObject.GetComponent<LineRenderer>();
	}

	void Awake()
	{
		Inititate();
	}

	void OnDisable()
	{
		if(pathUpdateRoutine != null)
		{
			StopCoroutine(pathUpdateRoutine);
			pathUpdateRoutine = null;
			// Points are cleared only when a trace was running.
			lineRenderer.positionCount = 0;
		}
	}

	void Update()
	{
		if(pathUpdateRoutine != null) return;

		// After a run ends, the next frame starts a new one if normalizedTime is still at least
		// 0.01, and that run clears the line first.
		if(targetAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.01f)
		{
			pathUpdateRoutine = StartCoroutine(PositionUpdate(positionUpdateTerm));
		}
	}

	System.Collections.IEnumerator PositionUpdate(float updateTerm)
	{
		var wait = new WaitForSeconds(updateTerm);
		lineRenderer.positionCount = 0;

		float delta = 0f;
		// The loop stops after maxUpdateTime; delta adds the wait between samples.
		while(delta <= maxUpdateTime) 
		{
			delta += updateTerm;

			// When the buffer is full it grows to positionCount plus 50 slots; e.g. 100 points
			// with length 100 gives length 150.
			if(pointbuffer.Length <= lineRenderer.positionCount) pointbuffer = new Vector3[lineRenderer.positionCount + buffer];
			lineRenderer.GetPositions(pointbuffer);

			int addcount = lineRenderer.positionCount + 1;
			// The new point goes at index positionCount, and the count then grows by one, so
			// SetPositions draws exactly the old points plus this one.
			pointbuffer[lineRenderer.positionCount] = targetTransform.position + offset;
			lineRenderer.positionCount = addcount;

			lineRenderer.SetPositions(pointbuffer);

			yield return wait;
		}
		pathUpdateRoutine = null;
	}
}
