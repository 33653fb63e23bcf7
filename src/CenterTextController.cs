using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CenterTextController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is not set before this component's Start has run.
    /// </summary>
    public static CenterTextController Instance;

    [SerializeField]
    private Text LineTemplate;

    private int linesGiven;
    private RectTransform rectTransform;

    /// <summary>
    /// Kept so that a handle's position in this list equals its LineIndex; ReturnTextHandle relies
    /// on that.
    /// </summary>
    private List<CenterTextHandle> currentLineHandles = new List<CenterTextHandle>();

    /// <summary>
    /// These three lists are parallel: entry i of each belongs to the same on-screen line.
    /// </summary>
    private List<Text> lineTexts = new List<Text>();
    private List<RectTransform> strikeThroughTransforms = new List<RectTransform>();
    private List<Image> strikeThroughImages = new List<Image>();

    private void Start()
    {
        Instance = this;

        rectTransform = GetComponent<RectTransform>();

        // Lines are added until their y falls to minus half the panel height.
        float topY = -rectTransform.sizeDelta.y * 0.5f;
        float y = LineTemplate.rectTransform.anchoredPosition.y;

        int index = 1;

        lineTexts.Add(LineTemplate);
        // Each line must have its strike-through bar as child 0.
        strikeThroughTransforms.Add(LineTemplate.rectTransform.GetChild(0) as RectTransform);
        strikeThroughImages.Add(strikeThroughTransforms[0].GetComponent<Image>());

        // Cleared before cloning so every copy also starts empty.
        LineTemplate.text = string.Empty;

        // Example: panel height 200, template at y 80, line height 30 gives clones at 50, 20, -10,
        // -40, -70 and -100, then -100 > -100 fails, so 7 lines in all.
        while (y > topY)
        {
            Text line = Instantiate(LineTemplate);

            Vector3 anchoredPos3D = LineTemplate.rectTransform.anchoredPosition3D;

            y -= LineTemplate.rectTransform.sizeDelta.y;

            anchoredPos3D.y = y;

            // With worldPositionStays false the clone keeps its local layout values, and its
            // position is then set explicitly.
            line.rectTransform.SetParent(rectTransform, false);

            line.rectTransform.anchoredPosition3D = anchoredPos3D;
            line.name = LineTemplate.gameObject.name + " " + index++;

            lineTexts.Add(line);

            RectTransform temp = line.rectTransform.GetChild(0) as RectTransform;
            strikeThroughTransforms.Add(line.rectTransform.GetChild(0) as RectTransform);
            strikeThroughImages.Add(temp.GetComponent<Image>());
        }
    }

    public CenterTextHandle GetTextHandle()
    {
        int index = linesGiven++;
        // Asking for more handles than Start built lines makes the list indexer throw; the handle
        // constructor shows the line and hides its bar.
        var textHandle = new CenterTextHandle(index, lineTexts[index], strikeThroughTransforms[index], strikeThroughImages[index]);
        currentLineHandles.Add(textHandle);
        return textHandle;
    }

    /// <summary>
    /// Every later handle moves up one line and keeps its text. The last slot is removed, and that
    /// freed line is cleared and hidden.
    /// </summary>
    public void ReturnTextHandle(CenterTextHandle handle)
    {
        for (int i = handle.LineIndex+1; i < currentLineHandles.Count; i++)
        {
            int temp = i - 1;
            CenterTextHandle tempHandle = currentLineHandles[i];
            
            tempHandle.TransferHandleMembers(temp, lineTexts[temp], strikeThroughTransforms[temp], strikeThroughImages[temp]);

            currentLineHandles[temp] = tempHandle;
        }

        // After the shift the last slot repeats the handle in the slot before it, or holds the
        // returned handle if it was last, so removing it leaves the list matching linesGiven.
        currentLineHandles.RemoveAt(--linesGiven);
        // The returned handle takes the freed last line, so clearing it does not blank a line a later handle moved into.
        handle.TransferHandleMembers(linesGiven, lineTexts[linesGiven], strikeThroughTransforms[linesGiven], strikeThroughImages[linesGiven]);
        handle.SetReturned();
    }

    /// <summary>
    /// Wraps one line's Text and strike bar; the controller can rebind it to another line without
    /// the caller noticing.
    /// </summary>
    public class CenterTextHandle : CenterTextControllerOnly
    {
        private int m_lineIndex;
        private Text m_text;
        private Image m_strikeThroughBar;
        private RectTransform m_strikeThroughTransform;
        private bool m_returned;

        public CenterTextHandle(int lineIndex, Text text, RectTransform strikeThroughTransform, Image strikeThroughBar)
        {
            m_lineIndex = lineIndex;
            m_text = text;
            m_strikeThroughTransform = strikeThroughTransform;
            m_strikeThroughBar = strikeThroughBar;

            m_text.gameObject.SetActive(true);
            m_strikeThroughTransform.gameObject.SetActive(false);
        }

        public string text
        {
            get
            {
                return m_text.text;
            }
            set
            {
                // The bar width follows the text's preferred width so the strike spans exactly the
                // written text.
                m_text.text = value;

                Vector2 deltaSize = m_strikeThroughTransform.sizeDelta;
                deltaSize.x = m_text.preferredWidth;
                m_strikeThroughTransform.sizeDelta = deltaSize;
            }
        }

        public bool strikeThrough
        {
            get
            {
                // activeInHierarchy is also false while the line itself is hidden.
                return m_strikeThroughTransform.gameObject.activeInHierarchy;
            }
            set
            {
                m_strikeThroughTransform.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Runs when the handle is garbage collected; a handle never passed to ReturnTextHandle
        /// logs an error then.
        /// </summary>
        ~CenterTextHandle()
        {
            if (!m_returned)
            {
                Debug.LogError("CenterTextHandle destructed without being returned to CenterTextController");
            }
        }

        private void Deactivate()
        {
            m_text.text = string.Empty;

            m_text.gameObject.SetActive(false);
            m_strikeThroughTransform.gameObject.SetActive(false);
        }

        public int LineIndex { get { return m_lineIndex; } }
        public void SetReturned()
        {
            m_returned = true;
            Deactivate();
        }
        /// <summary>
        /// The text is read before the fields change and written back after, so the setter applies
        /// it to the new Text and resizes the new bar.
        /// </summary>
        public void TransferHandleMembers(int lineIndex, Text text, RectTransform strikeThroughTransform, Image strikeThroughBar)
        {
            string currentText = this.text;

            m_lineIndex = lineIndex;
            m_text = text;
            m_strikeThroughTransform = strikeThroughTransform;
            m_strikeThroughBar = strikeThroughBar;

            this.text = currentText;
        }
    }

    /// <summary>
    /// The members the controller calls on a handle when shifting or releasing it.
    /// </summary>
    private interface CenterTextControllerOnly
    {
        int LineIndex { get; }

        void SetReturned();

        void TransferHandleMembers(int lineIndex, Text text, RectTransform strikeThroughTransform, Image strikeThroughBar);
    }
}
