/*
 * Holds two assignable materials; GetMaterial returns movieTextureMaterial, which stays null until
 * it is assigned.
 */
using UnityEngine;

public class CrossPlatformMovieMaterial : MonoBehaviour
{

	public Material movieTextureMaterial;
    public Material ps4Material;

    public CrossPlatformMovieMaterial()
	{
		this.movieTextureMaterial = null;
		this.ps4Material = null;
	}

    public Material GetMaterial()
    {
        return movieTextureMaterial;
    }

} 
