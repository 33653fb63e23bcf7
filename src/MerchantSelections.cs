/*
 * Builds a scrolling merchant list from the selections array and scrolls a six-row window over it.
 * Start clones the name, cost and background templates once per entry, lays out each row, and
 * hands each row's MerchantLineSelector its texts, cost, event and sounds. It then destroys the
 * templates. Update moves offset on mouse-wheel input, and offsetChanged tells each row's
 * MerchantSelectionsText to show, hide or shift itself. Pointer enter and exit events keep a count
 * of pointers over the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;

[System.Serializable]
public class MerchantHoloEvents : UnityEvent { }

public class MerchantSelections : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    Canvas cam;
    /// <summary>
    /// Seconds since the last scroll step; a step needs at least 1, and control setting 0 pins it
    /// at 1 so that setting has no delay.
    /// </summary>
    float scrollDelay = 0;

    /// <summary>
    /// Incremented on pointer enter and decremented on exit, so it counts the pointers currently
    /// over the screen.
    /// </summary>
    public int lookingAtScreen = 0;

    [System.Serializable]
    public struct Selections
    {
        public string name;
        public int cost;
        public MerchantHoloEvents myEvent;
    }

    public GameObject nameText, costText, background;
    public AudioClip buySound, selectSound;
    public AudioMixerGroup mixer;

    public int currentSelection = 0;

    [HideInInspector]
    public List<MerchantLineSelector> backgrounds;

    public Selections[] selections;

    [HideInInspector]
    public bool offsetChanged;

    /// <summary>
    /// Index of the first visible entry; the window shows entries offset to offset + 5.
    /// </summary>
    [HideInInspector]
    public int offset;


    // Use this for initialization
    void Start()
    {
        cam = GetComponent<Canvas>();
        // Rows sit 0.147 units apart from y 0.342 downward, so entry 3 starts at y -0.099;
        // MerchantSelectionsText later shifts them up by offset rows.
        for (int i = 0; i < selections.Length; i++)
        {
            GameObject newBackground = (GameObject)Instantiate(background);
            backgrounds.Add(newBackground.GetComponent<MerchantLineSelector>());
            GameObject nameTextRef = (GameObject)Instantiate(nameText);
            GameObject costTextRef = (GameObject)Instantiate(costText);

            newBackground.transform.SetParent(transform, true);
            nameTextRef.transform.SetParent(transform, true);
            costTextRef.transform.SetParent(transform, true);


            RectTransform rect = newBackground.GetComponent<RectTransform>();
            rect.localPosition = new Vector3(-0.064f, 0.342f - (0.147f * i), 0f);
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one * 0.01f;


            rect = nameTextRef.GetComponent<RectTransform>();
            rect.localPosition = new Vector3(-0.180f, 0.342f - (0.147f * i), 0f);
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one * 0.0025f;

            rect = costTextRef.GetComponent<RectTransform>();
            rect.localPosition = new Vector3(0.740f, 0.342f - (0.147f * i), 0f);
            rect.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one * 0.0025f;

            nameTextRef.GetComponent<Text>().text = "+   " + selections[i].name;
            costTextRef.GetComponent<Text>().text = selections[i].cost.ToString();

            // Each clone gets its entry index so MerchantSelectionsText can tell whether it falls
            // in the visible window.
            newBackground.GetComponent<MerchantSelectionsText>().selID = i;
            nameTextRef.GetComponent<MerchantSelectionsText>().selID = i;
            costTextRef.GetComponent<MerchantSelectionsText>().selID = i;

            MerchantLineSelector newSelector = newBackground.GetComponent<MerchantLineSelector>();
            newSelector.image = newBackground.GetComponent<Image>();
            newSelector.nameText = nameTextRef.GetComponent<Text>();
            newSelector.cost = costTextRef.GetComponent<Text>();
            newSelector.myEvent = selections[i].myEvent;
            newSelector.costAmount = selections[i].cost;
            newSelector.buySound = buySound;
            newSelector.selectSound = selectSound;
            newSelector.mixer = mixer;
            newBackground.name = "Selection #" + (i + 1) + ": Background";
            nameTextRef.name = "Selection #" + (i + 1) + ": Text - " + selections[i].name;
            costTextRef.name = "Selection #" + (i + 1) + ": Cost - " + selections[i].cost;




        }


        // The templates are destroyed only after every row is cloned, since each loop pass
        // instantiates from them.
        Destroy(background);
        Destroy(nameText);
        Destroy(costText);
    }

    // Update is called once per frame
    void Update()
    {
        if (StrafeMan_Controller.playerComponent.controlSetting == 0)
        {
            scrollDelay = 1;
        }
        else
        {
            scrollDelay += Time.deltaTime;
        }

        // Wheel up moves the window one row toward the start, and offset > 0 stops it at the first
        // entry. Non-blinking rows are deselected, then the entry just above currentSelection is
        // highlighted.
        if (scrollDelay >= 1 && Input.GetAxis("Mouse ScrollWheel") >= 0.5f && offset > 0)
        {
            offsetChanged = true;
            offset--;
            foreach (MerchantLineSelector sel in backgrounds)
            {
                if (!sel.blinking)
                {
                    sel.Deselected();
                }
            }

            if (!backgrounds[currentSelection - 1].blinking)
            {
                backgrounds[currentSelection - 1].Selected(true);
            }


            scrollDelay = 0;
        }
        else if (scrollDelay >= 1 && Input.GetAxis("Mouse ScrollWheel") <= -0.5f && offset + 6 < selections.Length)
        {
            offsetChanged = true;
            offset++;
            foreach (MerchantLineSelector sel in backgrounds)
            {
                if (!sel.blinking)
                {
                    sel.Deselected();
                }
            }

            if (!backgrounds[currentSelection + 1].blinking)
            {
                backgrounds[currentSelection + 1].Selected(true);
            }
            scrollDelay = 0;
        }
        else
        {
            // offsetChanged stays set only until this Update runs again, so each row's
            // MerchantSelectionsText sees a scroll for one frame.
            offsetChanged = false;
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
        lookingAtScreen++;
    }
    public void OnPointerExit(PointerEventData data)
    {
        lookingAtScreen--;
    }
}
