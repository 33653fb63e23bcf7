/*
 * Ends the run on the first fatal event: being crushed, time running out, leaving the screen, or
 * any damage. It reports the matching game-over type with the player's position and deactivates
 * the object. isDead makes every later call do nothing.
 */
using UnityEngine;

namespace RenlaDex.TrappyMine
{
	public class Player : MonoBehaviour, ICrushable, IDamageable
	{
		private bool isDead;
		
		public void Crush()
		{
			if (isDead == false)
			{
				GameController.Instance.PlayerDied(transform.localPosition, GameOverType.Squished);
				isDead = true;
				gameObject.SetActive (false);
			}
		}

		public void TimesUp()
		{
			if (isDead == false)
			{
				GameController.Instance.PlayerDied(transform.localPosition, GameOverType.TimeUp);
				isDead = true;
				gameObject.SetActive (false);
			}
		}

		public void OffScreen()
		{
			if (isDead == false)
			{
				GameController.Instance.PlayerDied(transform.localPosition, GameOverType.OutOfBounds);
				isDead = true;
				gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Any damage amount is fatal, and true is returned even when the player is already dead.
		/// </summary>
		public bool Damage(int damageAmount, DamageType damageType)
		{
			if (isDead == false) {
				GameController.Instance.PlayerDied (transform.position, GameOverType.Exploded);
				isDead = true;
				gameObject.SetActive (false);
			}
			return true;
		}
	}
}
