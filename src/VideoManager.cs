/*
 * Records the recordCamera view to an mp4 through NatCorder's Replay, optionally mixing in
 * microphone audio played through the attached AudioSource. StartRecording sets up a screen-sized
 * capture, raises Utils.OnStartRecord and schedules StopRecording after maxRecordTime.
 * StopRecording ends capture and raises Utils.OnStopRecord. Replay then calls DoSave, which moves
 * the file to its save location, has Android's media scanner index it and waits for it to exist
 * before setting the thumbnail. isEncode blocks both start and stop for one second after each
 * stop.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using NatCorderU.Core;
using UnityEngine;
using UnityEngine.Serialization;

using Debug = UnityEngine.Debug;

[RequireComponent(typeof(AudioSource))]
public class VideoManager : MonoBehaviour {

    #region --Op--

    private static VideoManager instance = null;
    public static VideoManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool recordMicrophoneAudio;
    AudioSource audioSource;
    System.Diagnostics.Stopwatch stopwatch ;
    
    [Header("Camera")]
    public Camera recordCamera;

    [Header("Record")]
    public float maxRecordTime = 5.0f;
    public string saveVideoFolderName = "Quavilor";
    public string saveVideoFileName = "Showcase";

    private string videoFormat = "mp4";
    private string lastSaveVideoPath = string.Empty;

    private bool isEncode;
    private bool isRecording;

    void Awake()
    {
        // The first instance to wake becomes the singleton; later ones keep running but are not
        // reachable through Instance.
        if (instance == null)
            instance = this;

        stopwatch = new System.Diagnostics.Stopwatch();
    }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public bool IsEncode 
    { 
        get 
        { 
            return isEncode; 
        } 
    }

    public bool IsRecording 
    { 
        get 
        { 
            return isRecording; 
        } 
    }

    public void StartRecording()
    {
        // Both entry points are locked while isEncode is set, which lasts one second after each
        // stop.
        if (isEncode)
            return;

        // Acts as a toggle: a call while NatCorder is already recording stops that recording
        // instead of starting another.
        if (NatCorder.IsRecording)
        {
            StopRecording();
            return;
        }

        // Drops any auto-stop still pending from an earlier recording before a new one is
        // scheduled.
        CancelInvoke("StopRecording");

        Debug.Log("StartRecording");
        isRecording = true;
        Utils.OnStartRecord();

        ScreenshotManager.CaptureVideoThumb();

        int frameWidth = 0, frameHeight = 0;

        float frameScale = 1.0f;

        frameWidth = (int)(Screen.width * frameScale);
        frameHeight = (int)(Screen.height * frameScale);
        // Frames match the screen, e.g. 1080 by 1920, at 30 frames per second. Replay calls DoSave
        // with the file path once the video is written.
        Configuration configuration = new Configuration(frameWidth, frameHeight, 30);
        Debug.Log("1");
        if (recordMicrophoneAudio)
        {
            StartMicrophone();
            Replay.StartRecording(recordCamera, configuration, DoSave, audioSource, true);
        }
        else
        {
            Replay.StartRecording(recordCamera, configuration, DoSave, (IAudioSource)null);
        }

        // Auto-stops after maxRecordTime seconds, e.g. 5, unless StopRecording runs first.
        Invoke("StopRecording", maxRecordTime);
    }

    IEnumerator CheckIsRecording()
    {
        while (Replay.IsRecording == false)
        {
            yield return new WaitForSeconds(0.01f);
        }
        stopwatch.Reset();
        stopwatch.Start();
    }

    private void StartMicrophone()
    {
        if (audioSource.clip == null)
        {
            // Loops a 60-second, 48000 Hz buffer from the default device. The clip is kept, so
            // later recordings reuse the running microphone.
            audioSource.clip = Microphone.Start(null, true, 60, 48000);  // Starts recording
            while (Microphone.IsRecording(null) && Microphone.GetPosition(null) <= 0) { }   // Wait until the microphone has started, unless it failed to start
        }
        // Aligns playback with the microphone's write position so the AudioSource plays current
        // input rather than older buffer contents.
        audioSource.timeSamples = Microphone.GetPosition(null);    // Sets the playback position in the AudioClip
        audioSource.loop = true;
        audioSource.Play();
    }

    void Update()
    {
        // StopRecording returns at once when nothing is recording, so repeated calls past the
        // limit after a stop do nothing further.
        if (stopwatch.ElapsedMilliseconds >= maxRecordTime * 1000)
        {
            StopRecording();
        }
    }

    /// <summary>
    /// Stop Replay recording and create video file
    /// </summary>
    public void StopRecording()
    {
        if (isEncode)
            return;

        if (NatCorder.IsRecording == false)
        {
            return;
        }

        CancelInvoke("StopRecording");

        Debug.Log("StopRecording");
        if (recordMicrophoneAudio)
        {
            audioSource.Stop();
        }
        // Ends capture, after which Replay calls DoSave with the written file.
        Replay.StopRecording();
        stopwatch.Stop();
        isEncode = true;
        isRecording = false;
        Utils.OnStopRecord();
        // Clears the isEncode lock after one second, reopening StartRecording and StopRecording.
        Invoke("SetEncodeFalse", 1);
        
    }

    void SetEncodeFalse()
    {
        isEncode = false;
    }

    // Callback when Replay has finished creating our video
    private void DoSave(string path)
    {
        lastSaveVideoPath = path;
        SaveVideo(saveVideoFileName, saveVideoFolderName, videoFormat);
    }

    private void SaveVideo(string fileName, string albumName = "MyVideos", string fileType = "mp4")
    {
        if(string.IsNullOrEmpty(lastSaveVideoPath)) { return; }
        Debug.Log("SaveVideo");

        // Accepts the type with or without the dot: "mp4" and ".mp4" both give ".mp4".
        string originExtention = fileType.Contains(".") ? fileType : "." + fileType;
        string fileTime = System.DateTime.Now.ToString("hh-mm-ss_dd-MM-yy");
        // The name joins the base, a timestamp in hh-mm-ss_dd-MM-yy form (12-hour clock), and the
        // extension, e.g. Showcase_ followed by that stamp and .mp4.
        string saveFileName = fileName + "_" + fileTime + originExtention;
        string mPath = Application.persistentDataPath + "/" + saveFileName;

        // On Android the file goes into an album folder under the camera directory, created if
        // absent; on other platforms it stays in persistentDataPath.
        if (Application.platform == RuntimePlatform.Android)
        {
            string albumFilePath = Path.Combine(albumName, saveFileName);
            mPath = Path.Combine("/storage/emulated/0/DCIM/Camera", albumFilePath);
            string directoryPath = Path.GetDirectoryName(mPath);
            Directory.CreateDirectory(directoryPath);
        }
        // Copies the bytes to the new path, then removes the file Replay wrote. After that,
        // lastSaveVideoPath points at the gallery copy.
        byte[] videoBytes = File.ReadAllBytes(lastSaveVideoPath);

        File.WriteAllBytes(mPath, videoBytes);
        File.Delete(lastSaveVideoPath);
        lastSaveVideoPath = mPath;
        Debug.Log("lastSaveVideoPath : " + lastSaveVideoPath);

        using (AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject objActivity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaClass classUri = new AndroidJavaClass("android.net.Uri"))
                {
                    // A media-scanner broadcast for the new file lets the device gallery list the
                    // video.
                    AndroidJavaObject objIntent = new AndroidJavaObject("android.content.Intent",
                        "android.intent.action.MEDIA_SCANNER_SCAN_FILE",
                        classUri.CallStatic<AndroidJavaObject>("parse", "file://" + mPath)
                    );
                    objActivity.Call("sendBroadcast", objIntent);
                }
            }
        }

        StartCoroutine(SetThumbnail());
    }

    IEnumerator SetThumbnail()
    {
        // Polls every 10 ms until the file is present, then passes the path to ScreenshotManager
        // for the thumbnail.
        while (File.Exists(lastSaveVideoPath) == false)
        {
            yield return new WaitForSeconds(0.01f);
        }
        ScreenshotManager.SetVideoThumbnail(lastSaveVideoPath);
    }


    #endregion
}
