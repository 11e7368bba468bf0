/*
 * Debug overlay that averages frame rate over fixed intervals and shows it in the attached GUIText
 * and on an OnGUI button. Two more buttons time 300 preference writes or reads and show the
 * elapsed milliseconds as their own labels. Update fills the interval counters and textToShow;
 * OnGUI only reads textToShow and the label strings, which the timing coroutines overwrite.
 */
using System;
using UnityEngine;
using System.Collections;


// Attach this to a GUIText to make a frames/second indicator.
//
// It calculates frames/second over each updateInterval,
// so the display does not keep changing wildly.
//
// It is also fairly accurate at very low FPS counts (<10).
// We do this not by simply counting frames per interval, but
// by accumulating FPS for each frame. This way we end up with
// correct overall FPS even if the interval renders something like
// 5.5 frames.

[RequireComponent(typeof(GUIText))]
public class FPS : MonoBehaviour
{
    public float updateInterval = 0.5F;

	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private string textToShow;
	
	string write = "Write";
	string read = "Read";
	
    void Start()
    {
        if (!guiText)
        {
            print("FramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }
        // Set the update interval
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Example: 25 frames of 0.02 s at timeScale 1 each add 50, use up the 0.5 s interval, and
        // average to 1250 / 25 = 50; a timeScale of 0 adds nothing.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0F)
        {
            // display as a whole number with at least two digits
            float fps = accum / frames;
            // The format rounds to a whole number padded to two digits, so 7.4 shows as 07 and
            // 123.6 as 124.
            string format = System.String.Format("{0:00}", fps);
			
			
			
			guiText.text = string.Empty+format;
			// textToShow stays null until the first interval ends, so the first OnGUI button is
			// blank for about updateInterval seconds.
			textToShow = string.Empty + format;
			timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    void OnGUI () {
		// Make the first button. 
        GUI.Button(new Rect(200,200,100,100), textToShow);
		
		 // Make the second button.
        if(GUI.Button(new Rect(200,300,100,100), write)) {
			StartCoroutine(WriteToPrefs());
		}
		
		// Make the third button.
        if(GUI.Button(new Rect(200,400,100,100), read)) {
			StartCoroutine(ReadPrefs());
		}
    }
	
	IEnumerator WriteToPrefs () {
		DateTime timeStart = DateTime.Now;
		write = "s: ";
		for(int i = 0; i < 300; i++){
			PrefsWriter.SetValue<bool>("PrefName"+i, true);
		}
		
		DateTime timeEnd = DateTime.Now;
		TimeSpan timeSpan = timeEnd.Subtract(timeStart);
		write = "e: " + timeSpan.TotalMilliseconds;
		yield return null;
	}
	
	IEnumerator ReadPrefs () {
		DateTime timeStart = DateTime.Now;
		read = "s: ";
		for(int i = 0; i < 300; i++){
			PrefsWriter.GetValue<bool>("PrefName"+i, true);
		}
		
		DateTime timeEnd = DateTime.Now;
		TimeSpan timeSpan = timeEnd.Subtract(timeStart);
		read = "e: " + timeSpan.TotalMilliseconds;
		yield return null;
	}
}
