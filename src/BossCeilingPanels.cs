/*
 * Drops a number of ceiling panels in random order at random intervals. Each one becomes a loose
 * physics body, and dropped panels leave the list for good.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BossCeilingPanels : MonoBehaviour {
    [SerializeField]
    private List<GameObject> Panels;

    [SerializeField]
    private float minTimeBetween = 0;
    [SerializeField]
    private float maxTimeBetween;
    
    public void DropPanels(int panels) {
        StartCoroutine(_DropPanels(panels));
    }
    private IEnumerator _DropPanels(int panels) {
        vp_Utility.RandomizeList<GameObject>(Panels);
        while (Panels.Count > 0 && panels > 0) {
            // Random.value lies in [0, 1], so the wait falls between minTimeBetween and
            // maxTimeBetween. With 0 and 2, a value of 0.5 waits 1 s.
            yield return new WaitForSeconds(UnityEngine.Random.value * (maxTimeBetween - minTimeBetween) + minTimeBetween);
            // Several DropPanels runs share Panels, so another run may have emptied it during the
            // wait.
            if (Panels.Count == 0){
                    break;
            }
            GameObject panel = Panels[Panels.Count - 1];
            panel.layer = LayerNumber.Static;
            Rigidbody rb = panel.AddComponent<Rigidbody>();
            rb.angularVelocity = UnityEngine.Random.onUnitSphere;
            rb.mass = 12;
            Panels.RemoveAt(Panels.Count - 1);
            panel.transform.parent = null;
            panels--;
        }
    }
}
