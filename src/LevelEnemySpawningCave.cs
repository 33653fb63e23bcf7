using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class LevelEnemySpawningCave : MonoBehaviour 
{
	public delegate void _PlacedEvent();
	public static _PlacedEvent PlacedEvent;
	
	[Tooltip("Spawns objects top to bottom in these ranges")]
	public List<SpawnTask> ToSpawnInLevel = new List<SpawnTask>();
	
	/// <summary>
	/// Clamps each range so 0 &lt;= Min &lt;= Max and removes the entries collected in Remove: a
	/// missing spawnable, one without ISpawnable, or a zero Min.
	/// </summary>
	protected void VerifySpawnRangeIntegrity() 
	{
		List<SpawnTask> Remove = new List<SpawnTask>();
		foreach (SpawnTask st in this.ToSpawnInLevel) 
		{
			if(st.Spawnable == null)
				Remove.Add(st);
			else if(st.Spawnable.GetComponent(typeof(ISpawnable))==null)
				Remove.Add(st);
            st.Min =Mathf.Clamp(st.Min, 0, int.MaxValue);
            st.Max = Mathf.Clamp(st.Max, st.Min, int.MaxValue);
			if(st.Min==0f)
				Remove.Add(st);
		}
		foreach (SpawnTask st in Remove)
			this.ToSpawnInLevel.Remove(st);
		return;
	}
	
	protected void SendPlacedMessage() 
	{
		if (PlacedEvent != null)
			PlacedEvent();
	}
}
