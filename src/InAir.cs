/*
 * Declares an empty component that adds no fields or behaviour.
 */
using UnityEngine;

public class InAir : MonoBehaviour 
{

}
