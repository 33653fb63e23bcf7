/*
 * Holds materials for the normal and secret looks of walls, floors, ceilings and stalagmites, with
 * one wall, floor and ceiling set per entry of ZoneTextures.
 */
using UnityEngine;

public class MonsterClosetTextures : MonoBehaviour
{
    [System.Serializable]
    public struct SecretTextureDefinitions
    {
        public Material NormalWall;
        public Material NormalFloor;
        public Material NormalCeil;
        public Material SecretWall;
        public Material SecretFloor;
        public Material SecretCeil;
    }

    public SecretTextureDefinitions[] ZoneTextures;
    public Material Stalagmite;
    public Material SecretStalagmite;
}
