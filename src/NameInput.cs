/*
 * Lets the player type a leaderboard name, offering a random stock name as the placeholder. Each
 * frame it copies the typed text, or the placeholder when the field is empty, into
 * LeaderBoard_Controller.User. On Return it tags that name with a random suffix, saves the chosen
 * name unless it is one of the stock names, and removes the entry objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NameInput : MonoBehaviour
{
    private InputField i;
    public Text placeholder;
    public static string[] names = {
	"Descrabble",
	"Sir Joby",
	"Mc Nuggs",
	"Lil Detroit",
	"Pizza Dad",
	"Radicarl",
	"Sweet Jim",
	"Bradical",
	"RomerosB",
	"MR. BLAST",
	"KABLAZE",
	"Speedricht",
	"Tomph",
	"Fastony",
	"Master Chef",
	"Susan69",
	"Pawn Ster_",
	"Racemond",
	"Bill Gates",
	"Prez Obama",
	"Billy Mitchell",
	"Uncle Fun",
	"faSTER_",
	"Quick Rick",
	"Brisktopher",
	"Turbobby",
	"Swiftintino",
	"Hasty James",
	"Dr. Sanic",
	"D Buffs",
	"SPISPOPD",
	"Soft Roy",
};
        /// <summary>
        /// The saved name is loaded on the first Update, after Start has selected the field.
        /// </summary>
        private bool firstRun = true;

    // Use this for initialization
    void Start () {
        i = gameObject.GetComponent < InputField>();
        i.Select();
        placeholder.text = vp_Utility.RandomObject(new List<string>(names));
	}
	
	// Update is called once per frame
	void Update () {

        if (firstRun)
        {
            firstRun = false;
            i.text = beenInRoom.PreviousSettings.MyName;
        }
        if (i.text.Length < 1)
        {
            LeaderBoard_Controller.User = placeholder.text;
        }
        else
        {
            LeaderBoard_Controller.User = i.text;
        }

        if (Input.GetKeyDown(KeyCode.Return))
        {
            Destroy(GameObject.Find("EnterName"));
            // Adds "^" and a random value so each entry's user name is distinct. For example,
            // "abc" becomes something like "abc^0.42".
            LeaderBoard_Controller.User = LeaderBoard_Controller.User + "^" + UnityEngine.Random.value;

            // Takes the text before the first '^'. A typed name that itself contains '^' is cut at
            // that point.
            var chosenName = LeaderBoard_Controller.User.Split('^')[0];

            List<string> namesList = new List<string>(names);
            if (!namesList.Contains(chosenName))
            {
                beenInRoom.PreviousSettings.MyName = chosenName;
            }
            else
            {
                // Stock names are not remembered, so the next session shows an empty field.
                beenInRoom.PreviousSettings.MyName = string.Empty;
            }

            
            Destroy(gameObject);
        }
	}
}
