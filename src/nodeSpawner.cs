using UnityEngine;

[System.SerializableAttribute]

//Spawning is not done automatically here, and this is not a monobehavoiur
//Its just a little helper class

public class nodeSpawner{
	
	public string myName;
	//a solid spawnspot can have a minimum spawn rate and maximum rate
	public int minSpawnRate;
	/// <summary>
	/// Only the constructor sets the rate fields; it is a plain serializable helper class that
	/// spawns nothing.
	/// </summary>
	public int maxSpawnRate=50;
	public string type;
	
	/// <summary>
	/// relativeRate keeps its default of 500 here, since no constructor sets it.
	/// </summary>
	public int relativeRate =500;
	
	public nodeSpawner(string n , int min, int max)
	{
		myName=n;
		minSpawnRate =min;
		maxSpawnRate=max;
	} //constructor
	
	
}
