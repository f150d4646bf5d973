// Stand-in for the in-game log viewer Reporter: collects Debug logs and draws their count; not the vendor's code.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    // host side, not the viewer's API: logs seen while enabled, and how many times OnGUIDraw drew.
    public int LogCount;
    public int DrawCount;

    void OnEnable()
    {
        Application.logMessageReceivedThreaded += OnLog;
    }

    void OnDisable()
    {
        Application.logMessageReceivedThreaded -= OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        LogCount++;
    }

    public void OnGUIDraw()
    {
        DrawCount++;
        GUI.Label(new Rect(10, 10, 300, 30), "Logs: " + LogCount);
    }
}
