/*
 * Builds a ProBuilder cube and gives each shared-vertex group its own fully saturated hue, spread
 * evenly around the colour wheel.
 */
using UnityEngine;
using System.Collections.Generic;
using ProBuilder2.Common;

namespace ProBuilder2.Examples
{
	public class HueCube : MonoBehaviour
	{
		pb_Object pb;

		void Start ()
		{
			pb = pb_ShapeGenerator.CubeGenerator(Vector3.one);
			int sharedVertexCount = pb.sharedIndices.Length;

			List<Color> hues = new List<Color>();
			for(int i = 0; i < sharedVertexCount; i++)
				hues.Add(HSVtoRGB((float)i / (float)sharedVertexCount * 360f, 1f, 1f));

			Color[] finalColors = pb.colors;

			for(int i = 0; i < pb.sharedIndices.Length; i++)
			{
				// Every index in a shared group gets the same colour, so the faces that meet at
				// that corner match.
				foreach(int n in pb.sharedIndices[i].array)
					finalColors[n] = hues[i];
			}

			pb.SetColors( finalColors );
			pb.Refresh();
		}

		static Color HSVtoRGB(float h, float s, float v)
		{
			if( s == 0 )
				return new Color(v, v, v, 1f);

			h /= 60;

			float r, g, b;
			// h/60 picks a sextant from 0 to 5. For h=90, i=1 and f=0.5, which gives r=q=0.5, g=1
			// and b=0.
			int i = (int)Mathf.Floor(h);
			float f = h - i;
			float p = v * (1f - s);
			float q = v * (1f - s * f);
			float t = v * (1f - s * (1f - f));

			switch (i)
			{
				case 0: r = v; g = t; b = p; break;
				case 1: r = q; g = v; b = p; break;
				case 2: r = p; g = v; b = t; break;
				case 3: r = p; g = q; b = v; break;
				case 4: r = t; g = p; b = v; break;
				default: r = v; g = p; b = q; break;
			}

			return new Color(r, g, b, 1f);
		}
	}
}
