/*
 * Turns touches into 3D line strokes placed just in front of the AR camera while the session is
 * tracking. Each press inside the allowed zone spawns a stroke object from the current brush
 * prefab and material. While the press is held, each frame's point is low-pass filtered, thinned
 * and appended to that stroke's LineRenderer, and release ends the stroke. Strokes are kept in
 * creation order, so Undo removes the newest and the oldest is dropped past the limit. Tracking
 * events from Utils gate drawing, and regaining app focus clears all strokes and color materials.
 */
using UnityEngine;
using System.Collections.Generic;
using GoogleARCore;

public class ARDrawing : MonoBehaviour
{
	#region Material Changing
	[Header("Change Color")]
	public Material strokeMaterialBase;
	private Material curMaterial;
	public ColorButtonControl colorButtonControl;
	#endregion
	#region Cursor
	[Header("Cursor")]
	public CursorControl cursorController;
	#endregion
	#region Layer
	private const int uiLayer = 5;
	#endregion
	/// <summary>
	/// Starts with the base material and gains one copy per color change, so ClearAll can destroy
	/// the copies.
	/// </summary>
	private List<Material> materialList = new List<Material>();
	private bool isTutorialOn = false;

	#region Drawing Options
	[Header("Drawing Options")]
	public RectTransform firstClickZone;
	public Camera arcamera;
	public GameObject strokePrefab;
	private bool bDrawing = false;
	private GameObject strokes;
	private float drawTime;
	public ParticleSystem particles;
	public float lineWidth = 0.005f;
	public float strokeMinDistance = 0.005f;
	public float cameraoffset = 0.01f;
	[SerializeField]
	private int maxDrawStroke = 150;
	/// <summary>
	/// Filtered position of the last accepted point; Vector3.zero means the current stroke has none
	/// yet.
	/// </summary>
	private Vector3 lastPoint = Vector3.zero;
	private LineRenderer currentLineRender;
	/// <summary>
	/// Scratch array reused for GetPositions and SetPositions; grown when the stroke's point count
	/// reaches its length.
	/// </summary>
	private Vector3[] pointbuffer = new Vector3[100];
	private GameObject lastStroke = null;
	private List<GameObject> strokelist = new List<GameObject>();
	BiquadFilter biquadFilter = null;
	public float smoothing = 0.1f;
	public int smoothingCount = 1500;
	/// <summary>
	/// Static, so every instance shares it; set by the tracking events hooked in Awake.
	/// </summary>
	public static bool isDrawingAllowed = true;
	#endregion

	#region Start/Update
	void Awake()
	{
		Utils.OnSessionIsTracking += () =>
		{
			isDrawingAllowed = true;
		};
		Utils.OnSessionLostTracking += () =>
		{
			isDrawingAllowed = false;
		};
	}

	void Start()
	{
		strokes = new GameObject("Strokes");
		strokes.transform.SetParent(transform, false);

		curMaterial = strokeMaterialBase;
		materialList.Add(curMaterial);

		drawTime = 0;

		if (particles)
		{
			particles.Stop();
		}
	}

	private void UpdateDrawCycle()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 tmpInputVector = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);

			if (!RectTransformUtility.RectangleContainsScreenPoint(firstClickZone, tmpInputVector))
			{
				return;
			}

			if (colorButtonControl.IsMenuShow)
			{
				if (RectTransformUtility.RectangleContainsScreenPoint(colorButtonControl.clickZone, tmpInputVector))
				{
					return;
				}
			}

			tmpInputVector.y = arcamera.nearClipPlane + cameraoffset;
			Vector3 point = arcamera.ScreenToWorldPoint(tmpInputVector);

			// A fresh filter per stroke keeps smoothing state from carrying over between strokes;
			// three channels match the Vector3 overload of update.
			biquadFilter = new BiquadFilter(smoothing, 3);
			lastPoint = Vector3.zero;

			lastStroke = Instantiate(strokePrefab);
			lastStroke.transform.SetParent(strokes.transform, false);
			lastStroke.GetComponent<LineRenderer>().material = curMaterial;
			currentLineRender = lastStroke.GetComponent<LineRenderer>();
			currentLineRender.startWidth = lineWidth;
			currentLineRender.endWidth = lineWidth;

			strokelist.Add(lastStroke);

			bDrawing = true;

			if (cursorController)
			{
				cursorController.SetCursorObjectActive(true);
			}

			// The new stroke is already in the list, so with maxDrawStroke 150 the 150th add drops
			// the oldest and 149 remain.
			if (strokelist.Count >= maxDrawStroke)
			{
				GameObject go = strokelist[0];
				strokelist.RemoveAt(0);
				Destroy(go);
			}

			if (particles)
			{
				particles.Play();
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			if (particles)
			{
				particles.Stop();
			}

			FinishStroke();
		}

		// GetMouseButton is also true on the press frame, so the first point is added in the same
		// frame the stroke starts.
		if (Input.GetMouseButton(0))
		{
			if (!bDrawing)
			{
				return;
			}
			Vector3 mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, arcamera.nearClipPlane + cameraoffset);
			Vector3 point = arcamera.ScreenToWorldPoint(mousePosition);

			if (cursorController)
			{
				cursorController.SetCursorPosition(point);
			}

			AddStrokePoint(point);
		}
	}

	void Update()
	{
		// Losing tracking mid-stroke ends the stroke, so the next press starts a new one.
		if (!isDrawingAllowed || Session.Status != SessionStatus.Tracking)
		{
			if (bDrawing)
			{
				FinishStroke();
			}
			return;
		}

		UpdateDrawCycle();
	}
	#endregion

	#region Control Funcs
	public void SetStrokeColor(Color color)
	{
		// Each color gets its own material copy so earlier strokes keep their color.
		Material distMat = new Material(strokeMaterialBase);
		distMat.SetColor("_Color", color);
		curMaterial = distMat;
		materialList.Add(curMaterial);
	}

	public void SetStrokeBrush(GameObject brush)
	{
		strokePrefab = brush;
	}
	#endregion

	#region Drawing Funcs
	void FinishStroke()
	{
		if (currentLineRender)
		{
			// A stroke left with a single point is removed by Undo, which works because the
			// current stroke is the newest entry in strokelist.
			if (currentLineRender.positionCount == 1)
			{
				Undo();
			}
		}
		currentLineRender = null;
		bDrawing = false;
		
		if (cursorController)
			cursorController.SetCursorObjectActive(false);
	}

	void AddStrokePoint(Vector3 point)
	{
		// Compares the raw input with the last filtered point; with lineWidth 0.005, moves under
		// 0.0005 are skipped.
		if (lastPoint != Vector3.zero)
		{
			float distance = Vector3.Magnitude(point - lastPoint);
			if (distance < lineWidth/10)
			{
				return;
			}
		}
		if (pointbuffer.Length <= currentLineRender.positionCount)
		{
			pointbuffer = new Vector3[currentLineRender.positionCount + 50];
		}
		
		// The filter state starts at zero, so feeding the first point smoothingCount times settles
		// it there; otherwise the stroke would sweep in from the origin.
		if (currentLineRender.positionCount == 0)
		{
			for (int i = 0; i < smoothingCount; i++)
			{
				biquadFilter.update(point);
			}
		}
		point = biquadFilter.update(point);

		lastPoint = point;
		if (particles)
		{
			particles.transform.position = lastPoint;
		}
		currentLineRender.GetPositions(pointbuffer);

		// With more than three points, a new segment turning less than 6 degrees from the last one
		// moves the final point instead of adding one, keeping near-straight runs to few points.
		if (currentLineRender.positionCount > 3)
		{
			int last = currentLineRender.positionCount - 1;
			int secondLast = currentLineRender.positionCount - 2;
			Vector3 a = pointbuffer[last] - pointbuffer[secondLast];
			Vector3 b = lastPoint - pointbuffer[last];
			float angle = Vector3.Angle(a, b);
			if (angle < 6)
			{
				pointbuffer[currentLineRender.positionCount - 1] = lastPoint;
				currentLineRender.SetPositions(pointbuffer);
				return;
			}
		}
			
		int newlength = currentLineRender.positionCount + 1;
		pointbuffer[currentLineRender.positionCount] = lastPoint;
		currentLineRender.positionCount = newlength;
		currentLineRender.SetPositions(pointbuffer);
	}
	#endregion

	#region ClearAll&Undo
	public void ClearAll()
	{
		foreach (Transform child in strokes.transform)
		{
			Destroy(child.gameObject);
		}
		strokelist.Clear();

		drawTime = 0;

		// Removes from the front until one entry is left: the most recently added material, which
		// becomes current. The removed copies are destroyed; the base material is the scene's.
		for (int i = materialList.Count, j = 0; j < i - 1; j++)
		{
			if (materialList[0] != strokeMaterialBase) Destroy(materialList[0]);
			materialList.RemoveAt(0);
		}
		curMaterial = materialList[0];
	}

	/// <summary>
	/// Removes the newest stroke; does nothing on an empty list.
	/// </summary>
	public void Undo()
	{
		if (strokelist.Count > 0)
		{
			GameObject go = strokelist[strokelist.Count - 1];
			strokelist.RemoveAt(strokelist.Count - 1);
			Destroy(go);
		}
	}

	/// <summary>
	/// Regaining focus wipes the drawing, including the color materials.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (!focus)
			return;
		ClearAll();
	}
	#endregion
}
