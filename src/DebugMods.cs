/*
 * Debug helper that adds the listed run mods to LevelGenManager.CurrentMod.
 */
using UnityEngine;

public class DebugMods : MonoBehaviour {
	public LevelGenManager.RunMod[] CurrentMods;
	public bool Set;
	
	void Awake(){
		if(Set){
			// Awake clears Set after adding once, so Update adds again only if Set is turned back
			// on. It then adds every frame while Set stays true.
			Set = false;
			foreach(LevelGenManager.RunMod mod in CurrentMods){
				LevelGenManager.CurrentMod.addMod(mod);
			}
		}
	}
	
	void Update(){
		if(Set){
			foreach(LevelGenManager.RunMod mod in CurrentMods){
				LevelGenManager.CurrentMod.addMod(mod);
			}
		}
	}
}
