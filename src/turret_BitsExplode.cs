/*
 * On start, scatters bitCount randomly chosen debris prefabs within half a unit of the object.
 * Each piece gets an upward-biased impulse from the object's centre and moves to the Static layer.
 * A scorch decal is then placed on flat ground below.
 */
using UnityEngine;
using System.Collections.Generic;

public class turret_BitsExplode : MonoBehaviour
{
	 

		public GameObject explosionDecal;

		public int bitCount = 1;
		public List<GameObject> BoltsAndBits = new List<GameObject>();
		public List<GameObject> nonDuplicators = new List<GameObject>();
		public float explosionForce = 5f;
		private List<pkcount> chosenBits = new List<pkcount>();

		void Start()
		{

				float explosionFo = explosionForce;
				float explosionR = 1f;
				Vector3 explosionPos = transform.position;


				for (int i = 0; i < bitCount; i++) {


						// Each piece is picked independently, so the same prefab can appear more
						// than once.
						int randNum = Random.Range (0, BoltsAndBits.Count);
						Vector3 randPos = Random.insideUnitSphere / 2;
						randPos += transform.position;
						Quaternion randRot = Random.rotation;




						GameObject go = Instantiate (BoltsAndBits [randNum], randPos, randRot) as GameObject;
						// An impulse with radius 1 and upwards modifier 2 throws the pieces up and
						// outward.
						go.GetComponent<Rigidbody> ().AddExplosionForce (explosionFo, explosionPos, explosionR,2f,ForceMode.Impulse);
                        go.layer = LayerNumber.Static;


                }
                ApplyDecal();
        }

        private void ApplyDecal() {
            RaycastHit hit;
            Vector3 newpos = gameObject.transform.position;
            newpos.y += 0.2f;
            Ray ray = new Ray(newpos, Vector3.down);

            // The ray starts 0.2 above the object and reaches 3 units down. It skips the Static
            // layer, so the debris just moved there cannot block it.
            if (Physics.Raycast(ray, out hit, 3f, Physics.DefaultRaycastLayers & ~(1 << LayerNumber.Static))) {
                Vector3 pos = hit.point;
                pos.y += 0.1f;
                // Only an exactly upward normal gets a decal. It is raised 0.1 and parented to the
                // hit collider so it moves with that object.
                if(hit.normal.x == 0 && hit.normal.y ==  1 && hit.normal.z == 0) {
                    GameObject decalObject = Instantiate(explosionDecal, pos, Quaternion.LookRotation(hit.normal)) as GameObject;
                    decalObject.transform.SetParent(hit.collider.transform, true);
                }
            }
        }
        

		class pkcount{
			
		}
}
