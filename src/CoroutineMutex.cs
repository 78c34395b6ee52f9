using UnityEngine;

/// <summary>
/// Only lets one routine run at a time --- continuously running coroutines may override each other
/// </summary>
class CoroutineMutex
{
    /// <summary>
    /// A refused caller sets requestStop, asking the running routine to end via Terminate; it must
    /// call Release for the next caller to get in.
    /// </summary>
    public bool CanRun
    {
        get
        {
            if (active == false)
            {
                active = true;
                requestStop = false;
                return true;
            }
            else
            {
                requestStop = true;
                return false;
            }
        }
    }

    public bool Terminate
    {
        get
        {
            return requestStop;
        }
    }

    public void Release()
    {
        active = false;
    }

    bool active = false;
    bool requestStop = false;
}
