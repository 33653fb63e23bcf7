/*
 * Shuffles the panel list once at Start. Each BreakStage call then makes panels non-kinematic so
 * physics drops them, and sets the first material exposing _ReflectColor on each panel to black.
 * Stages other than 3 drop a fraction of the original panel count from the end of the list and
 * remove those panels. Stage 3 drops every panel still listed without removing any.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropPanels : MonoBehaviour {

	public List<MeshRenderer> PanelsToDrop = new List<MeshRenderer>();
	public float[] PercentDropPerStage;
	protected int TotalPanels = 0;

	void Start ()
	{
        vp_Utility.RandomizeList(PanelsToDrop);
        TotalPanels = PanelsToDrop.Count;
	}

    public void BreakStage (int i)
    {		
        if (i != 3)
        {
            //break this percentage
            int BreakCount = Mathf.RoundToInt(PercentDropPerStage[i] * TotalPanels);
            for (int a = 0; a < BreakCount ; a++)
            {  
                if (PanelsToDrop.Count == 0)
                    break;
                
                GameObject Temp = PanelsToDrop[PanelsToDrop.Count - 1].gameObject;
                Temp.GetComponent<Rigidbody>().isKinematic = false;
				for(int k = 0; k < Temp.GetComponent<MeshRenderer>().materials.Length; ++k)
				{
					Material[] Mats = Temp.GetComponent<MeshRenderer>().materials;
					if(Mats[k].HasProperty("_ReflectColor"))
					{
	                	Mats[k].SetColor("_ReflectColor", Color.black);
						Temp.GetComponent<MeshRenderer>().materials = Mats;
						break;
					}
				}
				// Removing dropped panels from the end keeps later stages from picking the same
				// panel again.
				PanelsToDrop.RemoveAt(PanelsToDrop.Count - 1);
            }
        }
        else
        {
            for (int i2 = 0; i2 < PanelsToDrop.Count;++i2)
            {                
                GameObject Temp = PanelsToDrop[i2].gameObject;
                Temp.GetComponent<Rigidbody>().isKinematic = false;
				for(int k = 0; k < Temp.GetComponent<MeshRenderer>().materials.Length; ++k)
				{
					Material[] Mats = Temp.GetComponent<MeshRenderer>().materials;
					if(Mats[k].HasProperty("_ReflectColor"))
					{
	                	Mats[k].SetColor("_ReflectColor", Color.black);
						Temp.GetComponent<MeshRenderer>().materials = Mats;
						break;
					}
				}                
            }
        }
    }
}
