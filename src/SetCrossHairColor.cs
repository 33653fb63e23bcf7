using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Sits on each crosshair graphic and tints it with the colour picked in the settings; one made
/// later takes the current colour when it wakes.
/// </summary>
public class SetCrossHairColor : MonoBehaviour {

	static readonly List<SetCrossHairColor> crosshairs = new List<SetCrossHairColor>();
	static Color current = Color.white;
	static bool colorSet;

	public static void setColor(Color color) {
		current = color;
		colorSet = true;
		for (int i = crosshairs.Count - 1; i >= 0; i--) {
			if (crosshairs[i] == null) crosshairs.RemoveAt(i);
			else crosshairs[i].Apply();
		}
	}

	void Awake() {
		crosshairs.Add(this);
		if (colorSet) Apply();
	}

	void OnDestroy() {
		crosshairs.Remove(this);
	}

	void Apply() {
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null) graphic.color = current;
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite != null) sprite.color = current;
	}
}
