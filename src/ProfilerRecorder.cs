/*
 * Writes Unity profiler data as binary logs under the streaming assets path. Every 300 frames
 * Update restarts DataLogger. DataLogger points Profiler.logFile at profilerData plus frameCount
 * and enables the profiler. It then keeps the profiler on through 300 end-of-frame waits before
 * advancing frameCount.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Profiling;

public class ProfilerRecorder : MonoBehaviour
{
    public int frameCount;
    public int frames;

    void Start()
    {
        frameCount = 0;
    }


    void Update()
    {
        frames++;
        if (frames >= 300)
        {
            StopAllCoroutines();
            this.frames = 0;
            StartCoroutine(DataLogger());
        }
    }

    IEnumerator DataLogger()
    {
        while (true)
        {
            string filepath = Application.streamingAssetsPath + @"/profilerData" + this.frameCount + ".log";
            Profiler.logFile = filepath;
            Profiler.enableBinaryLog = true;
            Profiler.enabled = true;
            for (int i=0;i<300;i++) {
                yield return new WaitForEndOfFrame();
                if (!Profiler.enabled) {
                    Profiler.enabled = true;
                }
            }

            this.frameCount = this.frameCount+1;
        }
    }
}
