/*
 * Component whose Start and Update are empty, so attaching it has no effect at runtime.
 */
using UnityEngine;
using Rewired.Integration.UnityUI;

public class CheckMaterialBatches : MonoBehaviour
{
	void Start()
	{
	}
	void Update()
	{
	}
}
