/*
 * Takes a screenshot and polls for it. TakeScreenShot deletes any old file and asks for a capture;
 * Update clears Processing once the file exists. If WaitUntilDone was called, it fires onSaveDone
 * once.
 */
using System;
using System.IO;
using UnityEngine;

public class CaptureScreen : Singleton<CaptureScreen>
{
    public Action onSaveDone;
    bool waiting;

    public bool Processing { get; private set; }

    public string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "screenshot.png"); }
    }

    public void TakeScreenShot()
    {
        // Without this, an earlier screenshot would make Update report the new one done at once.
        File.Delete(FilePath);
        Processing = true;
        ScreenCapture.CaptureScreenshot("screenshot.png");
    }

    public void WaitUntilDone()
    {
        waiting = true;
    }

    public void CancelWaitUntilDone()
    {
        waiting = false;
    }

    void Update()
    {
        if (File.Exists(FilePath))
        {
            Processing = false;
            if (waiting)
            {
                waiting = false;
                // Called with no null check, so onSaveDone must be set before WaitUntilDone.
                onSaveDone();
            }
        }
    }
}
