/*
 * Declares an empty class that holds no fields, properties or methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class OVRUGUI
{
}
