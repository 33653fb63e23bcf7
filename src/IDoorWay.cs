/*
 * Declares open, close, spawn and custom actions, plus an attached flag, a linked data object and
 * a size.
 */
using Dungeonator;
using UnityEngine;

public interface IDoorWay
{
	void Open();

	void Close();

	void SpawnLogic();

	void PerformCustomAction();

	void setAttached(bool a);

	bool getAttached();

	GameObject getDataObject();

	void setDataObject(GameObject dO);

	Vector2 Dimension { get; set; }
}
