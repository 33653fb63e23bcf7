using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes a line on screen one word at a time, each with a white flash (the Superhot gun's "SUPER HOT").
/// SetText("RANDOM") picks one of RandomLines.
/// </summary>
public class SuperhotTextEffect : MonoBehaviour
{
	public Text text;
	public SpriteRenderer whiteFlash;
	public string[] RandomLines = { "SUPER HOT" };
	// Real seconds each word stays up.
	public float WordTime = 0.6f;
	public float FlashAlpha = 0.3f;

	string[] words;
	int index = -1;
	float timer;

	public void SetText(string line)
	{
		if (line == "RANDOM" && RandomLines.Length > 0)
			line = RandomLines[Random.Range(0, RandomLines.Length)];
		words = line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		index = -1;
		NextWord();
	}

	void NextWord()
	{
		index++;
		timer = 0;
		bool showing = words != null && index < words.Length;
		if (text != null)
		{
			text.text = showing ? words[index] : "";
			text.enabled = showing;
		}
		if (showing && whiteFlash != null)
		{
			Color c = whiteFlash.color;
			whiteFlash.color = new Color(c.r, c.g, c.b, FlashAlpha);
			whiteFlash.enabled = true;
		}
		if (!showing)
			index = -1;
	}

	void Update()
	{
		if (index < 0)
			return;
		timer += Time.unscaledDeltaTime;
		if (timer >= WordTime)
			NextWord();
	}
}
