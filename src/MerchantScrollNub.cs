/*
 * Moves a scrollbar nub to mirror MerchantSelections.offset once more than six entries exist; with
 * ten entries and offset 2 the ratio is 0.5, putting the nub's y at -0.045.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MerchantScrollNub : MonoBehaviour
{
    public MerchantSelections sel;

    RectTransform rect;
    // Use this for initialization
    void Start()
    {
        rect = gameObject.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (sel.selections.Length > 6)
        {
            float offsetMultiplier = (float)sel.offset / (float)(sel.selections.Length - 6);
            rect.localPosition = new Vector3(1.184f, 0.26f - (offsetMultiplier * 0.61f));
        }
    }
}
