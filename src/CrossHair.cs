/*
 * Keeps the crosshair one unit in front of the centre of the view of a camera found under
 * "StrafeFPSCameraupdate", turned to match that camera. OnEnable picks the last child camera, and
 * Start then replaces it with the Camera on that object itself.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour
{
    private Camera c;

    void OnEnable()
    {
        var cameras = GameObject.Find("StrafeFPSCameraupdate").GetComponentsInChildren<Camera>();
        c = cameras[cameras.Length - 1];
    }

    void OnDisable()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        c = GameObject.Find("StrafeFPSCameraupdate").GetComponent<Camera>();

        
    }



    // Update is called once per frame
    void LateUpdate()
    {
        GameObject go = transform.parent.gameObject;
        gameObject.transform.position = c.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 1));
        gameObject.transform.rotation = c.transform.rotation;
        // Unparenting makes localScale equal world scale. Reparenting through transform.parent
        // keeps that world scale, so the crosshair ends up at unit size whatever its parent's
        // scale.
        gameObject.transform.parent = null;
        transform.localScale = Vector3.one;
        transform.parent = go.transform;
    }
}
