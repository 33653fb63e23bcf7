/*
 * Gives this mesh the material for the current round, then destroys the parent object once the
 * parent's texture animator reports finished.
 */
using UnityEngine;

public class SetRoomNumber : MonoBehaviour
{
	private void Start()
	{
		this.Anim = base.GetComponentInParent<textureAnimator>();
		this.MyRend = base.GetComponent<MeshRenderer>();
		Debug.Log(MurderzoneController.TheMurderZoneController.CurrentRound);
		// CurrentRound indexes Materials directly: round 0 takes the first entry, and every round
		// reached needs an entry.
		this.MyRend.material = this.Materials[MurderzoneController.TheMurderZoneController.CurrentRound];
	}

	private void Update()
	{
		if (this.Anim.finished)
		{
			Destroy(base.transform.parent.gameObject);
		}
	}

	public Material[] Materials;

	private MeshRenderer MyRend;

	private textureAnimator Anim;
}
