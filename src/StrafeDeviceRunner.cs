using UnityEngine;

/// <summary>
/// The device build's runner, used by the generators for debug pop-ups only: with DebugText off
/// (the default) nothing is shown; PopUp writes the message to the log.
/// </summary>
public class StrafeDeviceRunner
{
    public class DeviceSaveManager
    {
        public bool DebugText;
    }

    static StrafeDeviceRunner theRunner;
    public static StrafeDeviceRunner TheRunner
    {
        get
        {
            if (theRunner == null)
                theRunner = new StrafeDeviceRunner();
            return theRunner;
        }
    }

    public DeviceSaveManager previousSaveManager = new DeviceSaveManager();

    public void PopUp(string message)
    {
        Debug.Log(message);
    }
}
