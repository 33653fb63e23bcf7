using UnityEngine;

/// <summary>
/// Handles whether this room is the start or the exit once level geometry has been placed.
/// </summary>
public class ExitTrailerSpawnAdjuster : MonoBehaviour {
	/// <summary>
	/// Make the Trailer show up at the end automatically by
	/// default so that it is the relevant spawn at that time
	/// </summary>
	/// 
	// Use this for initialization
	void Start () {
		LevelLoading ();
	}
	
	public void LevelLoading(){
		// Registers only when a level generation manager exists, so the callback runs at that
		// generation step.
		if(LevelGenManager.TheLevelGenManager != null)
			LevelGenManager.SubscribeToStep("Rex's King Bloodmap", setSectionBuilder);
	}

	void setSectionBuilder(){
		LevelGeoGenerator gen = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;
		// The first placed node counts as the start room; its first section is removed and the
		// next becomes a play area.
		if(gen.PlacedNodes[0][0].gameObject == transform.root.gameObject){
			Debug.Log("I'm the start room");
			LevelNodeSectionBuilder LNSB = GetComponent<LevelNodeSectionBuilder>();
			// Needs at least one section left over; with a single section index 0 below would
			// throw.
			LNSB.Sections = LNSB.Sections.GetRange(1, LNSB.Sections.Count - 1);
			LNSB.Sections[0].MyType = LevelSection.SectionType.PlayArea;
			
			Spawner1[] Spawners = transform.root.GetComponentsInChildren<Spawner1>();
			for(int i = 0; i < Spawners.Length; ++i){
				// Spawners with fewer than two sector lists are left alone so each keeps at least
				// one after the first is dropped.
				if(Spawners[i].spawnsBySector.Count < 2) continue;
				Spawners[i].spawnsBySector = Spawners[i].spawnsBySector.GetRange(1, Spawners[i].spawnsBySector
				.Count - 1);
			}
			
		} else {
			Debug.Log("I'm the exit room");
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		
	}
}
