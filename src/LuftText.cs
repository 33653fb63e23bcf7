/*
 * Draws Text as a row of child sprites. Each frame it uppercases the text, maps punctuation to
 * characters the lookup table knows, and resizes the set of children to match the text length. It
 * then gives each child a sprite from Letters, using a character-to-index table built from the
 * enum names. The table is static, so one instance builds it and every instance shares it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class LuftText : MonoBehaviour {

    public Sprite[] Numbers;
    public Sprite[] Letters;

    public string Text = string.Empty;
    public bool RightAlign;

    public float SpaceBetweenLeters = 0.2f;

    private Vector3 StartPos;
    protected StringBuilder stringBuilder = new StringBuilder(40);

    public System.Text.StringBuilder s;

    /// <summary>
    /// Only the second character of each name becomes a key, and indices follow declaration order:
    /// letters 0-25, space as _ at 26, digits 27-36, then q, e, p and s for ?, !, % and - at 37-40.
    /// </summary>
    public enum Number_ : int
    {
          tA   = 0
   ,     tB    = 1
   ,     tC    = 2
   ,     tD    = 3
   ,     tE    = 4
   ,     tF    = 5
   ,     tG    = 6
   ,     tH    = 7
   ,     tI    = 8
   ,     tJ    = 9
   ,     tK    = 10
   ,     tL    = 11
   ,     tM    = 12
   ,     tN    = 13
   ,     tO    = 14
   ,     tP    = 15
   ,     tQ    = 16
   ,     tR    = 17
   ,     tS    = 18
   ,     tT    = 19
   ,     tU    = 20
   ,     tV    = 21
   ,     tW    = 22
   ,     tX    = 23
   ,     tY    = 24
   ,     tZ    = 25
   ,     t_    = 26
   ,     t0    = 27
   ,     t1    = 28
   ,     t2    = 29
   ,     t3    = 30
   ,     t4    = 31
   ,     t5    = 32
   ,     t6    = 33
   ,     t7    = 34
   ,     t8    = 35
   ,     t9    = 36
   ,     tq    = 37
   ,     te    = 38
   ,     tp    = 39
   ,     ts    = 40
}

    protected static Dictionary<char, int> CharToIndex = null;


    private SpriteRenderer[] spriteRenderer;
	// Use this for initialization
	void Start () {
        spriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();
        StartPos = transform.localPosition;    
        
        if(CharToIndex == null)
        {
            buildCharIndex();
        }
	}

    private void buildCharIndex()
    {
        CharToIndex = new Dictionary<char, int>();

        string[] names = System.Enum.GetNames(typeof(Number_));

        for (int i = 0; i < names.Length; i++)
        {
            CharToIndex.Add((names[i].ToString())[1], i);
        }
         
    }
	
	// Update is called once per frame
	void Update () {
        stringBuilder.Length = 0;
        stringBuilder.Append(Text);
        
        for (int i = 0; i < stringBuilder.Length; ++i )
        {
            // Uppercasing first keeps the lowercase q, e, p and s produced below distinct from the
            // letters Q, E, P and S.
            stringBuilder.Replace(stringBuilder[i], System.Char.ToUpper(stringBuilder[i]));
        }

        // For example, "Hi 5%" becomes "HI_5p", which maps to indices 7, 8, 26, 32 and 39.
        stringBuilder.Replace('-', 's');
        stringBuilder.Replace(' ', '_');
        stringBuilder.Replace('?', 'q');
        stringBuilder.Replace('!', 'e');
        stringBuilder.Replace('%', 'p');
        stringBuilder.Replace("/", "s");

        if (RightAlign)
        {
            // Shifts left by the full text width; with 0.2 spacing, an x scale of 1 and 5
            // characters, the text moves 1 unit left of its start position.
            this.transform.localPosition = StartPos - transform.localRotation * Vector3.right * (SpaceBetweenLeters * transform.localScale.x * stringBuilder.Length);
        }



        // Any surplus triggers a rebuild from nothing: every child is destroyed, and
        // DestroyImmediate ensures the lookup right after no longer finds them.
        if (spriteRenderer.Length > stringBuilder.Length)
        {
            for (int i = 0; i < spriteRenderer.Length; ++i)
            {
                GameObject.DestroyImmediate(spriteRenderer[i].gameObject);
            }
            spriteRenderer = new SpriteRenderer[0];
            spriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();
        }
        if (stringBuilder.Length > spriteRenderer.Length)
        {
            // Creates only the missing children, placed after the existing ones.
            for (int i = spriteRenderer.Length; i < stringBuilder.Length; ++i)
	        {
                GameObject l = new GameObject("_");
                l.AddComponent(typeof(SpriteRenderer));
                l.transform.parent = this.gameObject.transform;
                l.layer = l.transform.parent.gameObject.layer;
                l.transform.localRotation = Quaternion.identity;
                // Each child sits at spacing times its index along local x, so index 3 at 0.2
                // spacing lands at 0.6.
                float mod = SpaceBetweenLeters * i;
                l.transform.localPosition = new Vector3(mod,0, 0);
                l.transform.localScale = Vector3.one;
	        }

            spriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();
        }

        //populate
        for (int i = 0; i < spriteRenderer.Length; ++i)
            if(stringBuilder.Length > i && spriteRenderer.Length > i && Letters.Length > i)
            {
                if (stringBuilder[i] == '-')
                {
                    break;
                }
                try
                {
                    // Characters without a mapping throw and are skipped, leaving that sprite
                    // blank.
                    spriteRenderer[i].sprite = Letters[CharToIndex[stringBuilder[i]]];
                }
                catch
                {
                    spriteRenderer[i].sprite = null;
                }
            }
	}


}
