/*
 * Describes one SDK flow step: its event type, next-step indices for success and failure (default
 * -1), and an optional callback object.
 */
using UnityEngine;
using System;

public class ProcFlow
{
    public SDKEventType type;
    public int NextWhensuccess;
    public int NextWhenfail;
    public UnityEngine.Object callbackClass;

    public ProcFlow (SDKEventType type, int NextWhensuccess = -1, int NextWhenfail = -1, UnityEngine.Object callbackClass = null)
    {
        this.type = type;
        this.NextWhensuccess = NextWhensuccess;
        this.NextWhenfail = NextWhenfail;
        this.callbackClass = callbackClass;
    }
}
