/*
 * Shows or hides one cloned merchant-list element depending on whether its selID lies inside the
 * six-entry window that starts at MerchantSelections.offset. Visible elements slide up by offset
 * rows. Start applies this once, and Update repeats it only on frames flagged by offsetChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchantSelectionsText : MonoBehaviour
{


    MerchantSelections sel;
    RectTransform rect;
    public int selID;
    Text text;
    Image image;
    public float xPosition;
    float yPosition;
    // Use this for initialization
    void Start()
    {
        sel = transform.parent.GetComponent<MerchantSelections>();
        rect = gameObject.GetComponent<RectTransform>();
        image = gameObject.GetComponent<Image>();
        text = gameObject.GetComponent<Text>();
        // The row's own y as laid out by the parent; every later shift is added to this base
        // rather than accumulated.
        yPosition = rect.localPosition.y;
        if (selID <= sel.offset + 5 && selID >= sel.offset)
        {
            if (text != null)
            {
                text.enabled = true;
            }
            if (image != null)
            {
                image.enabled = true;
            }
            // Adding offset × 0.147 cancels the row spacing: with offset 2, entry 2 at y 0.048
            // moves to 0.342, the top row. The x value comes from xPosition.
            rect.localPosition = new Vector3(xPosition, yPosition + (sel.offset * 0.147f), 0);
        }
        else
        {
            if (text != null)
            {
                text.enabled = false;
            }
            if (image != null)
            {
                image.enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (sel.offsetChanged)
        {
            if (selID <= sel.offset + 5 && selID >= sel.offset)
            {
                if (text != null)
                {
                    text.enabled = true;
                }
                if (image != null)
                {
                    image.enabled = true;
                }
                rect.localPosition = new Vector3(xPosition, yPosition + (sel.offset * 0.147f), 0);
            }
            else
            {
                if (text != null)
                {
                    text.enabled = false;
                }
                if (image != null)
                {
                    image.enabled = false;
                }
            }
        }
    }
}
