/*
 * Turns three each of toppings, sauce, cheese and crust, held on the shared
 * PizzaManController.ThePizzaMan, into one spawned BagOfRolls when the player presses Interact
 * while this object is the selected button.
 */
using UnityEngine;

public class PizzaOven : MonoBehaviour
{
	public GameObject BagOfRolls;
	public Transform SpawnPosition;
	
	float CooldownTimer;
	int ToppingsRequired = 3;
	int SauceRequired = 3;
	int CheeseRequired = 3;
	int CrustRequired = 3;
	
	void Update()
	{
		// The timer keeps falling below zero while idle, and any positive value blocks crafting,
		// which gives the half-second lockout set at the end.
		CooldownTimer -= Time.deltaTime;
		
		if (CooldownTimer > 0)
			return;
		
		if(PizzaManController.ThePizzaMan.selectedButton != gameObject)
			return;
		
		if (!Input.GetButtonDown("Interact"))
			return;
		
		// All four checks pass before anything is spent, so with 3 toppings but 2 crust nothing is
		// crafted and no count changes.
		if(PizzaManController.ThePizzaMan.Toppings < ToppingsRequired)
			return;
		if(PizzaManController.ThePizzaMan.Sauce < SauceRequired)
			return;
		if(PizzaManController.ThePizzaMan.Cheese < CheeseRequired)
			return;
		if(PizzaManController.ThePizzaMan.Crust < CrustRequired)
			return;		
		
		PizzaManController.ThePizzaMan.Toppings -= ToppingsRequired;
		PizzaManController.ThePizzaMan.Sauce -= SauceRequired;
		PizzaManController.ThePizzaMan.Cheese -= CheeseRequired;
		PizzaManController.ThePizzaMan.Crust -= CrustRequired;
		
		Instantiate(BagOfRolls, SpawnPosition.position, SpawnPosition.rotation);
		
		CooldownTimer = 0.5f;
	}
}
