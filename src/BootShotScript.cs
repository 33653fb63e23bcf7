/*
 * Fires a shotgun blast. Each child ShotgunBullet gets a random tilt within the spread on start. A
 * coroutine then counts fixed-update steps to switch the flash light off and later destroy the
 * whole blast object.
 */
using UnityEngine;
using System.Collections;

public class BootShotScript : MonoBehaviour {

    Light myLight;
    ShotgunBullet[] bullets;
    public float spread = 6f;
    void Start() {
        bullets = GetComponentsInChildren<ShotgunBullet>();
        for (int i = 0; i < bullets.Length; i++) {
            // Every component is overwritten below, so only the random x and y tilts in [-spread,
            // spread] degrees remain. With spread 6, a bullet might get (3.2, -5.1, 0).
            var localRot = bullets[i].transform.localRotation.eulerAngles;
            localRot.x = UnityEngine.Random.Range(-spread,spread);
            localRot.y = UnityEngine.Random.Range(-spread, spread);
            localRot.z = 0;
            // Transform.Rotate defaults to local space, so the tilt is added to the bullet's
            // existing orientation.
            bullets[i].transform.Rotate(localRot);
        }
        myLight = GetComponent<Light>();
        StartCoroutine(Blast());
    }

    IEnumerator Blast() {
        // Nine fixed steps pass before the light goes off. At the default 0.02 s step that is
        // about 0.18 s of flash.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        myLight.enabled = false;
        // Twenty-six more steps pass, 35 in all, or about 0.7 s at the default step, before the
        // blast object is destroyed.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        Destroy(gameObject);
    }
}
