/*
 * A breakable painting that shows a random unbroken texture at start. When it dies, it spawns a
 * random broken prefab with the broken texture at the same index. Outside Easy mode it adds to the
 * saved count of destroyed paintings, and it unlocks ART_CRITIC once that count reaches 100.
 */
using UnityEngine;

public class PaintingBreakable : GenericBreakable {

	public Texture2D[] UnBrokenTextures;
	public Texture2D[] BrokenTextures;

	protected int inUseTex;

	protected override void Start(){
		base.Start();
		if (Application.isPlaying){
			// Die uses the same index for BrokenTextures, so that array needs at least as many
			// entries.
			inUseTex = Random.Range(0, UnBrokenTextures.Length);
			GetComponent<Renderer>().material.mainTexture = UnBrokenTextures[inUseTex];
		}
	}
	protected override void Die(){
		// Destroy only takes effect at the end of the frame, so the rest of Die still runs.
		Destroy(gameObject);

        if(!LevelGenManager.Easy)
            STRAFESave.GetCachedSave().PaintingsDestroyed++;

        InstallingNotice.ThisNotice.ShowText(InstallingNotice.PacketTypes.Achievement, InstallingNotice.AchievementType.Paintings);
        if (STRAFESave.GetCachedSave().PaintingsDestroyed >= 100)
        {
            AchievementManager.UnlockAchievement(AchievementManager.AchievementId.ART_CRITIC);
        }

        GameObject newPrefab = myWeightedRand.QuickRandom<GameObject>();
		GameObject inst = Instantiate(newPrefab);
		// Parenting for a moment applies the offsets in the painting's local space; unparenting
		// keeps the piece alive when the painting is destroyed.
		inst.transform.parent = transform;
		inst.transform.localPosition = PosOffset;
		inst.transform.localRotation = RotOffset;
		inst.transform.parent = null;

		if (UseExplosion){
			myExploder.Explode();
		}

		inst.GetComponent<Renderer>().material.mainTexture = BrokenTextures[inUseTex];
	}
}
