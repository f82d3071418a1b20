// Stand-in for the screenshot and gallery helper that src/ calls (ScreenshotManager), written for this project.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// Saves screenshots of the (blank) screen as PNG files in the phone's gallery and opens the gallery.
/// </summary>
public static class ScreenshotManager
{
    public static event Action<Texture2D> OnScreenshotTaken;
    public static event Action<string> OnScreenshotSaved;

    private static Texture2D videoThumb;

    public static void SaveScreenshot(string fileName, string albumName, string fileType)
    {
        Texture2D screen = new Texture2D(Screen.width, Screen.height);
        if (OnScreenshotTaken != null) OnScreenshotTaken(screen);

        string folder = "/storage/emulated/0/DCIM/" + albumName;
        Directory.CreateDirectory(folder);
        string path = folder + "/" + fileName + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "." + fileType.TrimStart('.');
        File.WriteAllBytes(path, BlankPng(Screen.width, Screen.height));

        if (OnScreenshotSaved != null) OnScreenshotSaved(path);
    }

    public static void OpenGallery()
    {
        using (AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject activity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaClass classUri = new AndroidJavaClass("android.net.Uri"))
        {
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent",
                "android.intent.action.VIEW",
                classUri.CallStatic<AndroidJavaObject>("parse", "content://media/internal/images/media"));
            activity.Call("startActivity", intent);
        }
    }

    /// <summary>
    /// Keeps the screen as the thumbnail of the next video.
    /// </summary>
    public static void CaptureVideoThumb()
    {
        videoThumb = new Texture2D(Screen.width, Screen.height);
    }

    public static void SetVideoThumbnail(string path)
    {
        if (!File.Exists(path)) return;
        Texture2D thumb = videoThumb ?? new Texture2D(Screen.width, Screen.height);
        videoThumb = null;
        if (OnScreenshotTaken != null) OnScreenshotTaken(thumb);
    }

    // A black RGB PNG: each row is filter byte 0 and zeros.
    private static byte[] BlankPng(int width, int height)
    {
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });

        byte[] header = new byte[13];
        WriteInt(header, 0, width);
        WriteInt(header, 4, height);
        header[8] = 8; // bit depth
        header[9] = 2; // colour type: RGB
        WriteChunk(png, "IHDR", header);

        var data = new MemoryStream();
        using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
        {
            byte[] row = new byte[1 + width * 3];
            for (int y = 0; y < height; y++) zlib.Write(row);
        }
        WriteChunk(png, "IDAT", data.ToArray());
        WriteChunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void WriteChunk(Stream png, string type, byte[] data)
    {
        byte[] bytes = new byte[8 + data.Length + 4];
        WriteInt(bytes, 0, data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, bytes, 4);
        Array.Copy(data, 0, bytes, 8, data.Length);
        WriteInt(bytes, 8 + data.Length, (int)Crc32(bytes, 4, 4 + data.Length));
        png.Write(bytes);
    }

    private static void WriteInt(byte[] bytes, int offset, int value)
    {
        bytes[offset] = (byte)(value >> 24);
        bytes[offset + 1] = (byte)(value >> 16);
        bytes[offset + 2] = (byte)(value >> 8);
        bytes[offset + 3] = (byte)value;
    }

    private static uint Crc32(byte[] bytes, int offset, int count)
    {
        uint crc = 0xFFFFFFFF;
        for (int i = offset; i < offset + count; i++)
        {
            crc ^= bytes[i];
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }
}
