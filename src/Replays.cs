/*
 * Holds a ReplaysListener through the Listener property and offers recording and sharing entry
 * points; IsRecording returns false, so callers always see no recording in progress.
 */
using UnityEngine;

public class Replays : MonoBehaviour
{
    ReplaysListener _Listener;

    public ReplaysListener Listener
    {
        get
        {
            return _Listener;
        }
        set
        {
            _Listener = value;
        }
    }

    public void Init()
    {
    }

    public bool IsRecording()
    {
        return false;
    }

    public void StartRecording()
    {
    }

    public void StopRecording()
    {
    }
    
    public void ShareReplay()
    {
    }
}
