/*
 * Menu panel that replaces its Animation instance with a fresh child each time it is enabled.
 * GoToMurderZone waits two seconds and then asks the DOSScreenMenuController on its grandparent to
 * switch. Start overrides the base method and only looks up that controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GUI_Objects;

public class MurderZoneAnimController : SubFullOptionsMenuController {

    DOSScreenMenuController controller;
    public GameObject Animation;
    private GameObject CurrentAnimation;

    protected override void Start()
    {
        controller = transform.parent.parent.GetComponent<DOSScreenMenuController>();
    }

    public void GoToMurderZone()
    {
        StartCoroutine(Murderzone());
    }

    IEnumerator Murderzone()
    {

        yield return new WaitForSeconds(2f);
        controller.GoToMurderZone();
    }

    void OnEnable()
    {
        if (CurrentAnimation != null)
        {
            Destroy(CurrentAnimation);
        }

        // Parenting after instantiation and then resetting the local position, rotation and scale
        // places the animation exactly on this panel, whatever its world transform.
        GameObject go = Instantiate(Animation, Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        CurrentAnimation = go;

    }
}
