/*
 * Options submenu base whose empty Start override skips BaseMenuController's Start.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace GUI_Objects
{
	public class SubFullOptionsMenuController : BaseMenuController
	{
		// Use this for initialization
		protected override void Start()
		{
		}
	}
}
