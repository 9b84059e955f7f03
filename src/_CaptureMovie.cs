using UnityEngine;
using System.IO;

// Script to capture movie footage
// Attach script to a camera GameObject that should rendered to the cinemafolder
// 
// Input frames will be written in PNG files to the specified folder.
//
// If the folder already exists, a similar folder with an increasing number
// attached is created - e.g. ScreenshotFolder1, ScreenshotFolder2, ...
// To remove earlier input files, just delete the folders.
//
// Restrictions: This script will only capture input from within the game and not from external
// applications. This should not be an issue.


public class _CaptureMovie : MonoBehaviour
{
    
    private bool capturing = false;
    private int frameNo = 0;
    private string folder = "ScreenshotFolder";
    private int frameRate = 25; // frame rate
    private string realFolder = "";
    
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (capturing) DoCapture();
	}

  void StartCapture()
  {
    // Game time now advances a fixed 1/25 s per rendered frame, whatever the real time.
    // StopCapture sets 0 to return to real time.
    Time.captureFramerate = frameRate;
    realFolder = folder;
    int shift = 1;
    // Folders are relative to the working directory and are tried as ScreenshotFolder, then
    // ScreenshotFolder1, ScreenshotFolder2 and so on.
    while (Directory.Exists(realFolder))
    {
     realFolder = folder+shift;
     shift++;
    }
    Directory.CreateDirectory(realFolder);
    Debug.Log("Created "+realFolder);
    frameNo = 0;
    capturing = true;
  }
  
  void StopCapture()
  {
    Time.captureFramerate = 0;
    capturing = false;
  }
  
  void DoCapture()
  {
    // Frame numbers are zero-padded to four digits, e.g. "0007 shot.png".
    string name = string.Format("{0}/{1:D04} shot.png", realFolder, frameNo);
    frameNo += 1;
    Application.CaptureScreenshot(name);
  }
}
