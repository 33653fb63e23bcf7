/*
 * Turns the object into a one-shot explosive when its health reaches zero. It shows the explosion
 * object and hides its own mesh and texture animation. After 0.15 seconds it damages enemies,
 * barrels and a player within 5 units, and after 0.5 seconds it destroys itself; the dead flag
 * stops a second start.
 */
using UnityEngine;

public class PizzaBarrel : MonoBehaviour {
	private HealthHandler hh;
	private MeshRenderer Rend;
	private textureAnimator Anim;

	private bool dead;

	public GameObject Explosion;
	private float ExplosionRange = 5f;
	private float ExplosionDamage = 5f;
	
	private void Start(){
		hh = GetComponent<HealthHandler>();
		Rend = GetComponent<MeshRenderer>();
		Anim = GetComponent<textureAnimator>();
	}

	private void Update(){
		if(hh.health <= 0 && dead == false){
			dead = true;
			
			Explosion.SetActive(true);
			Rend.enabled = false;
			Anim.enabled = false;
			
			vp_Timer.In(0.15f, delegate {
				var cols = Physics.OverlapSphere(transform.position, ExplosionRange, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies, 24), QueryTriggerInteraction.Collide);
				for (var i = 0; i < cols.Length; i++){
					if (cols[i] == null) continue;
					HealthHandler ch = cols[i].GetComponentInChildren<HealthHandler>();
					if (ch == null) continue;
					// Only enemies and other barrels take the 100 damage, so a nearby barrel can
					// begin its own explosion on its next Update.
					if(ch.GetComponentInChildren<PizzaInteractable>() != null) continue;
					if(ch.GetComponent<PizzaEnemy>() != null || ch.GetComponent<PizzaBarrel>() != null)
						ch.sendDamage(gameObject, ch, "Barrel Explosion", 100, false);
				}
				
				Strafe_Utils.PlayAudioAt(PizzaManController.ThePizzaMan.SFX_BarrelExplosion, transform.position, 1f, 4f, 0f, PizzaManController.ThePizzaMan.WeaponMixer);
				if(Vector3.Distance(transform.position, PizzaManController.ThePizzaMan.transform.position) < 5f) PizzaManController.ThePizzaMan.MyHealth.sendDamage(gameObject, PizzaManController.ThePizzaMan.MyHealth, "Barrel Explosion", 25f, false);
			});
			
			vp_Timer.In(0.5f, delegate {
				Destroy(gameObject);
			});
		}
	}
}
