/*
 * Turns this object about the world vertical axis to match the yaw of the camera on LuftMan's
 * first child, adding half a turn when flip is set.
 */
using UnityEngine;

public class LuftBillBoard : Billboard {

    public bool flip;

	protected override void Start()
    {
        if(LuftMan.TheLuftMan != null)
            Camera = LuftMan.TheLuftMan.transform.GetChild(0).GetComponent<Camera>();
    }

    protected override void Update()
    {
        // The camera lookup is retried every frame until LuftMan exists and the camera is found.
        if (Camera == null && LuftMan.TheLuftMan != null )
            Camera = LuftMan.TheLuftMan.transform.GetChild(0).GetComponent<Camera>();

        if (Camera == null)
            return;

        eulerRot = Camera.transform.rotation.eulerAngles;
        if (flip)
            eulerRot.y += 180;

        transform.rotation = Quaternion.Euler(0, eulerRot.y, 0);
    }
}
