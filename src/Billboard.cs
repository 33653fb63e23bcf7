/*
 * Each frame the object takes only the yaw of the active camera. It uses the PizzaMan camera while
 * one exists and falls back to Camera.main otherwise.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

    public Camera Camera;
    protected Vector3 eulerRot;
    bool UsingPizzaCam;
    protected virtual void Start() {
        Camera = Camera.main;
    }

    // Update is called once per frame
    protected virtual void Update() {
        if (Camera == null || (PizzaManController.ThePizzaMan == null && UsingPizzaCam)) {
            Camera = Camera.main;
            UsingPizzaCam = false;
        }
        if (PizzaManController.ThePizzaMan != null && !UsingPizzaCam) {
            UsingPizzaCam = true;
            Camera = PizzaManController.ThePizzaMan.myCamera.mainCamera;
        }
        eulerRot = Camera.transform.rotation.eulerAngles;
        // Pitch and roll are dropped so the object stays upright.
        transform.rotation = Quaternion.Euler(0, eulerRot.y, 0);
    }
}
