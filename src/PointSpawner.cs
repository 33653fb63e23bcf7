/*
 * Runs in edit mode as well as play mode. When play starts it destroys the preview object held by
 * each of its folds. SpawnData carries a spawn name, a flag for whether to spawn, and two offset
 * vectors, offsetP and offsetR.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class PointSpawner : Spawner {
	
	public List<FoldPreview> folds = new List<FoldPreview>();
	
	protected override void Awake() {

		base.Awake ();
		if(Application.isPlaying){
			foreach(FoldPreview fp in folds){
				Destroy(fp.go);
			}
		}

		else{
		
		}
	}
	protected void Update() {
		
		
	}
}
[Serializable]
public class FoldPreview{
	public bool fold=false;
	public bool preview;
	public GameObject go; 
}
[Serializable]
public class SpawnData
{
	public SpawnData(){
		shouldSpawn = false;
		name = string.Empty;
		offsetP = Vector3.zero;
	}
	public Vector3 offsetP;
	/// <summary>
	/// No constructor sets offsetR, so it stays all zero unless assigned.
	/// </summary>
	public Vector3 offsetR;
	public string name;
    public bool shouldSpawn;

	public SpawnData(string n,bool b){
		setName (n);
		setShouldSpawn (b);
	}
	/// <summary>
	/// The offset argument is stored in offsetP.
	/// </summary>
	public SpawnData(string n,bool b,Vector3 o){
		setName (n);
		setShouldSpawn (b);
		offsetP = o;
	}
	public string getName(){
		return name;	
	}
	public void setName(string n){
		name = n;	
	}
	public void setShouldSpawn(bool b){
		shouldSpawn = b;
	}
	public bool getShouldSpawn(){
		return shouldSpawn;
	}
}
