using UnityEngine;

/// <summary>
/// The enemy motor: UFPS's character controller movement (throttle, gravity, forces, collisions) driven by AI
/// instead of input. Base of AltEnemy_Controller.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class vp_EnemyController : vp_FPController
{
}
