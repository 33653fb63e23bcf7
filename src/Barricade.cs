using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Runs in the editor. Ticking doInitialSetUp rebuilds every HouseLevelNode's barricade list from
/// the scene, then clears the flag so the rebuild runs only once.
/// </summary>
[ExecuteInEditMode]
public class Barricade : MonoBehaviour
{
    public bool doInitialSetUp;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (doInitialSetUp)
        {
            doInitialSetUp = false;

            //Gather all the barricades in the scene and their HouseLevelNodes
            Barricade[] barricades = GameObject.FindObjectsOfType<Barricade>();
            HouseLevelNode[] houseLevelNodes = GameObject.FindObjectsOfType<HouseLevelNode>();

            //Clear all the barricades in the house level nodes
            foreach (HouseLevelNode hln in houseLevelNodes)
            {
                // All lists are cleared first, so running setup again never adds duplicates.
                hln.barricades.Clear();
            }

            //Go through all of the barricades
            for (int i = 0; i < barricades.Length; i++)
            {
                //Get the house level node component at the root of the barricade
                HouseLevelNode hln = barricades[i].transform.root.GetComponent<HouseLevelNode>();

                //If you dont have a house level node component, give one...
                if (hln == null)
                {
                    //If no house level Node set up
                    hln = barricades[i].transform.root.gameObject.AddComponent<HouseLevelNode>();
                    Debug.Log("added house level node component to" + barricades[i].transform.root.gameObject);
                }

                //add the barricade to the house level node's list
                //If there are no barricades in the list, start the list
                if (hln.barricades == null)
                {
                    hln.barricades = new List<Barricade>();
                    hln.barricades.Add(barricades[i]);
                }
                else
                {
                    //Otherwise add to the house's list.
                    hln.barricades.Add(barricades[i]);
                }
            }

        }

    }
}
