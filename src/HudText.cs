/*
 * Shows an integer as a row of digit quads, each picking its digit by shifting its material's
 * texture x offset. Start clones the first child so there are digits renderers spaced along x, the
 * Num setter redraws only on a change, and UpdateNumber splits the value most significant digit
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudText : MonoBehaviour {

	public bool Randomize = false;


	public int digits = 1;
	public float SpaceBetweenChars = 1f;

	public float offset = .078F;

    protected int _CurrentNumber = 0;
	public int Num {
        get { return _CurrentNumber; }
        set {
            if (value != _CurrentNumber) {
                _CurrentNumber = value;
                UpdateNumber();
            }
        }
    }

    private GameObject myChild;
    private float tiling = .078f;

    void Start () {
        myChild = gameObject.transform.GetChild(0).gameObject;
        nums.Add(myChild.GetComponent<MeshRenderer>());
        for (int clone = 1; clone < digits; clone++)
        {
            GameObject newChar = Instantiate(myChild, myChild.transform.position, myChild.transform.rotation) as GameObject;
            newChar.transform.parent = myChild.transform.parent;
            newChar.transform.localScale = Vector3.one;
            Vector3 newPos = newChar.transform.localPosition;
            newPos.x += newChar.transform.localScale.x * clone * SpaceBetweenChars;

            Vector2 newOffset = new Vector2(clone * offset, 0);
            newChar.GetComponent<MeshRenderer>().material.SetTextureOffset("_MainTex", newOffset);
            newChar.transform.localPosition = newPos;
            nums.Add(newChar.GetComponent<MeshRenderer>());


        }

        if (Randomize){
            // Range with an int maximum excludes that maximum, so d is digits-2 or digits-1; for 4
            // digits, mult is 900 or 9000.
            int d = UnityEngine.Random.Range(digits - 2, digits);
            int mult = 9;
            for (int i = 0; i < d; i++)
            {
                mult *= 10;
            }
            Num = (int)(UnityEngine.Random.value * mult);
        }
        UpdateNumber();
    }
    /// <summary>
    /// For 3 digits and 407, place 100 puts 4 in slot 0, then 0, then 7. A longer value leaves more
    /// than 9 in the leading slot, as 1234 puts 12 there. The count check skips slots that Start
    /// has not built yet.
    /// </summary>
    void UpdateNumber()
    {
        int x = Num;
        for (int i = digits - 1; i >= 0; i--)
        {
            int place = MoreMath.IntPower(10, (short)i);
            int digit = x / place;
            int pos = digits - 1 - i;
            if (pos < nums.Count)
            {
                setNumber(nums[pos], digit);

            }
            x = x - (digit * place);

        }
    }
    /// <summary>
    /// Digit 7 gives an offset of 7 × 0.078 = 0.546 by default; reading material gives each
    /// renderer its own copy.
    /// </summary>
    void setNumber(MeshRenderer m, int i)
    {
        Material mat = m.material;
        Vector2 offset = new Vector2(i * this.offset, 0);
        mat.SetTextureOffset("_MainTex", offset);
    }
    List<MeshRenderer> nums = new List<MeshRenderer>();
}
