/*
 * Shows a sequence of textures on a RawImage, paging with the left and right arrows and scrolling
 * vertically with up and down. OnEnable sorts the pages by the number ending each texture name and
 * shows the first. SetImage clamps the page and resets the scroll offset, which Update then moves
 * and keeps within plus or minus size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class STM_Controller : MonoBehaviour
{
    public Texture2D[] Pages;
    public int page;
    public int size = 240;
    protected RawImage image;
    protected float top;
    protected float Max = 380f;
    public bool Chase;
    protected float CurrentPos;

    void OnEnable()
	{
        image = GetComponent<RawImage>();
        
        top = image.rectTransform.anchoredPosition.y;

        CurrentPos = top;
        

        // Orders by the trailing number in each name, e.g. "page_12" keeps "_12", drops "_" and
        // gives 12.
        Pages = Pages.OrderBy(n => PageNumberFromPage(n)).ToArray();

        page = 0;
        SetImage(page);
	}
	
	void Update()
	{
        // Because SetImage clamps page, repeated presses past either end don't build up.
        if (Input.GetKeyDown(KeyCode.RightArrow)) SetImage(page += 1);
        if (Input.GetKeyDown(KeyCode.LeftArrow)) SetImage(page -= 1);

        // Max is the scroll speed in units per second.
        if (Input.GetKey(KeyCode.DownArrow)) CurrentPos += Max * Time.deltaTime;
        if (Input.GetKey(KeyCode.UpArrow)) CurrentPos -= Max * Time.deltaTime;
        
        CurrentPos = Mathf.Clamp(CurrentPos, -size, size);

        image.rectTransform.anchoredPosition = new Vector2(image.rectTransform.anchoredPosition.x, CurrentPos);
	}

    public void SetImage(int i)
    {
        page = Mathf.Clamp(i, 0, Pages.Length - 1);
        image.texture = Pages[page];

        // Pages 0 to 2 start at offset 0 unless Chase is set; every other case starts at -size.
        if ((page == 0 || page == 1 || page == 2) && !Chase)
        {
            image.rectTransform.anchoredPosition = new Vector2(image.rectTransform.anchoredPosition.x, 0);
            CurrentPos = 0;
        }
        else
        {
            image.rectTransform.anchoredPosition = new Vector2(image.rectTransform.anchoredPosition.x, -size);
            CurrentPos = -size;
        }

       
    }


    private int PageNumberFromPage(Texture2D texture2D)
    {
        string s = texture2D.name;
        //Keep only the last 3 characters, then drop any leading characters that are not digits.
        s = s.Substring((s.Length - 3), 3);
        while(char.IsNumber(s[0]) == false)
        {
            s = s.Substring(1);
        }

        return (int.Parse(s));
    }
}
