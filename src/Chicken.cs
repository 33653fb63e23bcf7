/*
 * A FoodPickUp subtype that adds no members of its own.
 */
using UnityEngine;

public class Chicken : FoodPickUp {



}
