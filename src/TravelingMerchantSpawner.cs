/*
 * Arms the merchant exactly once: it either releases and enables its first child, or creates
 * ToSpawn carrying over its own scrap and credit amounts, and then disables itself.
 */
using UnityEngine;

public class TravelingMerchantSpawner : SectrSpawner {

    public override void TurnOn()
    {
        if (!Armed)
            return;
        Armed = false;
        if (EnableInsteadOfInstantiate)
        {
            //The first child of self
            Transform items = transform.GetChild(0);

            items.parent = transform.parent;

            items.gameObject.SetActive(true);
        }
        else
        {
            GameObject toSpawn = Instantiate(ToSpawn, transform.position, transform.rotation) as GameObject;
            Enemy_Controller c = toSpawn.GetComponent<Enemy_Controller>();
            Enemy_Controller myEC = GetComponent<Enemy_Controller>();
            c.scrapAmount = myEC.scrapAmount;
            c.creditsAmount = myEC.creditsAmount;
        }
        this.gameObject.SetActive(false);
    }
}
