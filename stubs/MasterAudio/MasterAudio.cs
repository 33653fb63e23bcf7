// Stand-in for Master Audio (DarkTonic): the game imports the namespace only; the mixer component plays nothing.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
	}
}
