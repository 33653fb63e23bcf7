/*
 * In edit mode, builds a ladder from a bottom and a top piece once, then adds or removes middle
 * pieces to match sizeOfLadder, stacks every piece one unit apart and stretches the child vp_Climb
 * to the full height. ladderPieces is serialized so the list is kept between editor reloads,
 * ordered bottom, middles, top.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Ladder : MonoBehaviour {
	public GameObject bottom, middle, top;

	private bool flag;

	[HideInInspector]
	[SerializeField]
	private List<GameObject> ladderPieces = new List<GameObject>();

	public int sizeOfLadder = 1;
	void Start () {
		flag = false;
		// Only builds when the list is empty, so reopening a scene does not duplicate pieces.
		if (!Application.isPlaying && ladderPieces.Count == 0) {
			bottom = Instantiate (bottom, this.transform.position, bottom.transform.rotation) as GameObject;
			bottom.transform.parent = this.transform;
			ladderPieces.Add (bottom);

			top = Instantiate (top, this.transform.position, top.transform.rotation) as GameObject;
			top.transform.parent = this.transform;
			ladderPieces.Add (top);

			snapLadder ();
		}
	}

	// Update is called once per frame
	void Update () {
		if (!Application.isPlaying) {
			int childCount = 0;
			foreach (Transform child in this.transform) {
					childCount++;
			}

			// With sizeOfLadder 3 this expects 6 children, and sizeDifference targets 5 listed
			// pieces.
			if (childCount-1 != sizeOfLadder+2) {


			



			int sizeDifference = (sizeOfLadder+2) - ladderPieces.Count;

				if (sizeDifference > 0) {
					//We need more ladder! Time to insert!
					for (int i = 0; i < sizeDifference; i++) {
						GameObject newLadder = Instantiate (middle, this.transform.position, middle.transform.rotation) as GameObject;
						newLadder.transform.parent = this.transform;
						// Inserting before the last entry keeps the top piece last.
						ladderPieces.Insert (ladderPieces.Count - 1, newLadder);
					}
				} else {
					//We need less ladder!  Time to delete!
					for(int i = 0; i < Mathf.Abs(sizeDifference); i++){
						Debug.Log("This far");
						// Stops once only bottom and top remain, so those two are never removed.
						if(ladderPieces.Count-2 != 0){
						GameObject replacedLadder = ladderPieces[ladderPieces.Count-2]; 
						ladderPieces.RemoveAt(ladderPieces.Count-2);
						DestroyImmediate(replacedLadder);
						}
						}

				}

				snapLadder ();
			
			}
		}
	}

	/// <summary>
	/// With 5 pieces they sit at y, y+1 … y+4, and the climb object gets scale y 5 at local y 2.5.
	/// </summary>
	private void snapLadder(){

		Vector3 currentPosition = this.transform.position;

		for (int i = 0; i < ladderPieces.Count; i++) {
			ladderPieces [i].transform.position = currentPosition;
			currentPosition.y++;

		}
		//change climb thingy
		this.GetComponentInChildren(typeof(vp_Climb)).gameObject.transform.localScale = new Vector3 (1, ladderPieces.Count, 1);
		this.GetComponentInChildren(typeof(vp_Climb)).gameObject.transform.localPosition = new Vector3 (0, ((float)ladderPieces.Count) / 2, 0);
	}

}
