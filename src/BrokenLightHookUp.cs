using UnityEngine;

[ExecuteInEditMode]
public class BrokenLightHookUp : MonoBehaviour {

    public GameObject[] NewChildren;
    public Vector3 localPosition;
    public Vector3 localRotation;
    public string Name;
    public bool FindAndDo=false;
	
	// Update is called once per frame
    void Update()
    {
        if (FindAndDo)
        {
            FindAndDo = false;
            // Runs in the editor as a one-shot button: it gives every GameObject in the scene named Name a
            // BrokenLight, instances of each NewChildren prefab as hidden variants, and a
            // HealthHandler with 10 health.
            GameObject[] gameObjs = FindObjectsOfType<GameObject>();
            foreach (GameObject gameObj in gameObjs)
            {
                if (gameObj.name != Name || gameObj == gameObject)
                    continue;
                BrokenLight bl = gameObj.AddComponent<BrokenLight>();
                for (int i = 0; i < NewChildren.Length; i++)
                {
                    GameObject obj =
                        Instantiate(NewChildren[i],
                                    Vector3.zero,
                                    Quaternion.identity) as GameObject;
                    obj.transform.parent = gameObj.transform;
                    obj.transform.localPosition = localPosition;
                    obj.transform.localRotation = Quaternion.Euler(localRotation);
                    // Variants start inactive; internal_Break enables one of them at random.
                    bl.MyLights.Add(obj);
                    obj.SetActive(false);
                }
                HealthHandler hh = gameObj.AddComponent<HealthHandler>();
                hh.health = 10;
            }
        }
    }
}
