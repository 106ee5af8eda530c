using System.Collections;
using System.IO;
using UnityEngine;

public class TweetAScreenshot : MonoBehaviour
{
    public string fileName = "share.png";

    /// <summary>
    /// Captures the screen and, once the capture is written at the end of the frame, hands the
    /// image and caption to the share sheet.
    /// </summary>
    public void takeScreenshot(string caption)
    {
        ScreenCapture.CaptureScreenshot(fileName);
        StartCoroutine(shareNextFrame(caption));
    }

    IEnumerator shareNextFrame(string caption)
    {
        yield return null;
        ShareSheet.Share(Path.Combine(Application.persistentDataPath, fileName), caption);
    }
}
