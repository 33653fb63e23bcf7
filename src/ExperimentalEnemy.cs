/*
 * Declares an enemy type that adds nothing to Enemy_Controller's behaviour.
 */
using UnityEngine;

public class ExperimentalEnemy : Enemy_Controller
{
}
