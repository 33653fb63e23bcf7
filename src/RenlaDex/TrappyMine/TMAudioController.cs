/*
 * Thin static wrapper over AudioController for named sounds, the looping theme and stopping it.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class TMAudioController
	{
		public static void Play(string name, float pan = 0, Transform parent = null, float volume = 0)
		{
			if(!string.IsNullOrEmpty(name))
			{
				AudioObject obj = AudioController.Play(name);
				if(obj != null)
				{
					// Callers pass an x position as pan, scaled by 0.1: x 5 gives pan 0.5.
					obj.pan = pan * 0.1f;
					if(volume != 0)
						obj.volume = volume;
				}
			}
		}

		public static void Theme()
		{
			if(!AudioController.IsPlaying("theme"))
				AudioController.Play("theme");
		}
	
		public static void EndAudio()
		{
			AudioController.Stop("theme");
		}
	}
}
