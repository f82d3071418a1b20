/*
 * Shows recording progress as a horizontal bar and a seconds:hundredths timer that run for the
 * recording limit read from VideoManager. Enabling the object starts the PlaySeekBar coroutine.
 * That coroutine scales the bar each frame from a stopwatch, and when time is up it fills the bar
 * and hides the object again. Disabling stops the coroutine so the next enable starts over.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class RecordSeekBar : MonoBehaviour
{
    System.Diagnostics.Stopwatch stopwatch;

    public Text recordTimeText;
    public Text recordMaxTimeText;
    public RectTransform seekbar;

    /// <summary>
    /// Handle of the running PlaySeekBar, or null when idle; StartSeekBar, SetActiveRecordGUI and
    /// OnDisable all branch on it.
    /// </summary>
    Coroutine seekbarRoutine;

    void Awake()
    {
        stopwatch = new System.Diagnostics.Stopwatch();
    }

    private void OnEnable()
    {
        // Starts the bar empty. VideoManager.Instance must already be set here, so VideoManager's
        // Awake has to have run first.
        seekbar.localScale = new Vector3(0, 1, 1);
        StartSeekBar(VideoManager.Instance.maxRecordTime);
    }

    private void OnDisable()
    {
        // Clearing the handle matters because StartSeekBar returns early while it is non-null, so
        // a stale handle would keep the bar from restarting.
        if (seekbarRoutine != null)
        {
            StopCoroutine(seekbarRoutine);
            seekbarRoutine = null;
        }
    }

    public void StartSeekBar(float maxSec)
    {
        if (seekbarRoutine != null)
        {
            StopCoroutine(seekbarRoutine);
            return;
        }
        SetActiveRecordGUI(true);
        seekbarRoutine = StartCoroutine(PlaySeekBar(maxSec));
    }

    private void SetActiveRecordGUI(bool val)
    {
        if (seekbarRoutine != null)
        {
            StopCoroutine(seekbarRoutine);
            seekbarRoutine = null;
            stopwatch.Stop();
        }
        seekbar.localScale = Vector3.one;
        recordTimeText.text = string.Format("00:00");

        if (val == false)
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator PlaySeekBar(float maxSec)
    {
        WaitForEndOfFrame frameWait = new WaitForEndOfFrame();

        int miliSec = (int)(maxSec * 1000);
        float seekPos = 0;
        Vector3 localScale = Vector3.one;
        stopwatch.Reset();
        stopwatch.Start();
        TimeSpan timeSpan = stopwatch.Elapsed;
        // The limit is shown as whole seconds and hundredths, e.g. 5.5 gives 05:50.
        recordMaxTimeText.text = string.Format("{0:00}:{1:00}", (int)maxSec, (int)((maxSec - (int)maxSec) * 100));
      
        while (stopwatch.ElapsedMilliseconds < miliSec)
        {
            timeSpan = stopwatch.Elapsed;
            // Elapsed time uses the same format, e.g. 1234 ms gives Seconds 1 and 234/10 = 23,
            // shown as 01:23.
            recordTimeText.text = string.Format("{0:00}:{1:00}", timeSpan.Seconds, timeSpan.Milliseconds/10);
            // The bar width is the elapsed share of the limit, e.g. 1000 ms of 5000 gives 0.2.
            seekPos = (float)stopwatch.ElapsedMilliseconds / miliSec;
            localScale.x = seekPos;
            seekbar.localScale = localScale;
            yield return frameWait;
        }

        stopwatch.Stop();
        seekbar.localScale = Vector3.one;
        recordTimeText.text = recordMaxTimeText.text;
        // Cleared first so SetActiveRecordGUI does not stop this coroutine or the stopwatch again.
        // It then deactivates the object, and OnDisable finds nothing left to stop.
        seekbarRoutine = null;
        SetActiveRecordGUI(false);
    }
}
