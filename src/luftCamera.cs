using UnityEngine;

/// <summary>
/// The Luftenstein player's camera: the UFPS first-person camera, whose position spring takes the
/// hit shakes that orthoHell adds.
/// </summary>
public class luftCamera : vp_FPCamera {
}
