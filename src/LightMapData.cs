/*
 * Reapplies stored lightmap assignments whenever the component is enabled. Each list entry sets
 * its MeshRenderer's lightmapIndex and lightmapScaleOffset, and entries with no renderer are
 * skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightMapData : MonoBehaviour {
	public List<myLightMapData> DataList = new List<myLightMapData>();
	
	public bool SaveData;
	public bool LoadData;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnEnable () {
		LoadDatData();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	#region Data
	/// <summary>
	/// Serializable, so entries can be edited and stored with the component.
	/// </summary>
	[System.Serializable]
	public struct myLightMapData{
		public MeshRenderer mf;
		public Vector4 offset;
		public int lightmapIndex;
	}
	
	public void LoadDatData(){
		foreach(myLightMapData data in DataList){
			if(data.mf != null){
				data.mf.lightmapIndex = data.lightmapIndex;
				data.mf.lightmapScaleOffset = data.offset;
			}
		}
  }
	#endregion
}
