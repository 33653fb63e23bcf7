/*
 * Shows the player's weapon stats as pip bars and held items as icons. Start hides every pip and
 * subscribes four handlers to StrafeMan_Controller's stat-change events, each of which passes its
 * own bar to SetPips. SetItem fills free icon slots under ItemsGroupParent, using the
 * ItemIconPairs table.
 */
using UnityEngine;

public class StatsHUD : MonoBehaviour
{
	[SerializeField]
	private ItemIconPair[]	ItemIconPairs;

	[SerializeField]
	private Transform		DamagePipBarParent;
	[SerializeField]
	private Transform		AmmoPipBarParent;
	[SerializeField]
	private Transform		AccuracyPipBarParent;
	[SerializeField]
	private Transform		RateOfFirePipBarParent;

	[SerializeField]
	private Transform		ItemsGroupParent;

	[SerializeField]
	private StrafeMan_Controller
	PlayerController;
	[SerializeField]
	private vp_SimpleInventory
	PlayerInvetory;

	private void Start()
	{
		DisableChildren(DamagePipBarParent);
		DisableChildren(AmmoPipBarParent);
		DisableChildren(AccuracyPipBarParent);
		DisableChildren(RateOfFirePipBarParent);

		this.
			PlayerController.OnDamageStatChanged += SetDamagePips;
		this.
			PlayerController.OnAccuracyStatChanged += SetAccuracyPips;
		this.
			PlayerController.OnCapacityStatChanged += SetAmmoPips;
		this.
			PlayerController.OnFireRateStatChanged += SetRateOfFirePips;
	}

	private void DisableChildren(Transform parent)
	{
		// childCount is read once into i before the loop runs.
		for (int i = parent.childCount, iter = 0; iter < i; ++iter) {
			parent.GetChild(iter).gameObject.SetActive(false);
		}
	}

	private void SetDamagePips(int stat)
	{
		SetPips(DamagePipBarParent, stat);
	}

	private void SetAmmoPips(int stat)
	{
		SetPips(AmmoPipBarParent, stat);
	}

	private void SetAccuracyPips(int stat)
	{
		SetPips(AccuracyPipBarParent, stat);
	}

	private void SetRateOfFirePips(int stat)
	{
		SetPips(RateOfFirePipBarParent, stat);
	}

	private void SetPips(Transform parent, int numPips)
	{
		// Turns on the first min(numPips, childCount) pips; stat 3 on a five-pip bar lights pips 0
		// to 2. Pips already on stay on.
		for (int i = parent.childCount, iter = 0; iter < i && iter < numPips; ++iter) {
			parent.GetChild(iter).gameObject.SetActive(true);
		}
	}

	private void SetItem(string item, int amount)
	{
		// Zero or negative amounts add no icon.
		if (amount <= 0) {
			return;
		}

		ItemIconPair pair;
		// Fields start empty, so a null Image after the search means no pair matched the item.
		pair.ItemName = string.Empty;
		pair.Image = null;

		for (int i = 0; i < ItemIconPairs.Length; ++i) {
			if (ItemIconPairs[i].ItemName == item) {
				pair = ItemIconPairs[i];
				break;
			}
		}

		if (pair.Image == null) {
			Debug.LogError("Do not have an icon-item pair for '" + item + "'! Resolve this!!!", this);

			return;
		}

		int n = ItemsGroupParent.childCount;

		// Look for item already in list.
		for (int i = 0; i < n; ++i) {
			GameObject child = ItemsGroupParent.GetChild(i).gameObject;
			UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();

			// A match needs an active child whose sprite is the pair's Image; finding one leaves
			// the slots unchanged.
			if (child.activeInHierarchy && image != null && image.sprite == pair.Image) {
				return;
			}
		}

		// Find a new element to show new.
		for (int i = 0; i < n; ++i) {
			GameObject child = ItemsGroupParent.GetChild(i).gameObject;

			if (!child.activeInHierarchy) { }

			UnityEngine.UI.Image image = child.GetComponent<UnityEngine.UI.Image>();

			// Fills the first inactive child that has an Image; when every child is active, the
			// item gets no icon.
			if (child.activeInHierarchy == false && image != null) {
				child.SetActive(true);
				image.sprite = pair.Image;

				return;
			}
		}
	}
}
