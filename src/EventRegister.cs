/*
 * Passes each OnMotionFinish call to the callback, if one is set, as "MotionFinish:" followed by
 * the label.
 */
using System;
using Jalriren.Battle;
using UnityEngine;

public class EventRegister : MonoBehaviour
{
    public Action<string> callback;

    public void OnMotionFinish(string label)
    {
        if (callback != null)
        {
            callback("MotionFinish:" + label);
        }
    }
}
