// Stand-in for cakeslice Outline (Unity outline effect asset): a marker component that keeps its values; nothing is drawn.
using UnityEngine;

namespace cakeslice
{
	public class Outline : MonoBehaviour
	{
		public int color;
		public bool eraseRenderer;
	}
}
