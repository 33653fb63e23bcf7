/*
 * A shop station that sells items for the player's "DuchessBlessings". Update polls the count each
 * frame and refreshes the buttons, header and coin only when it differs from LastBlessings.
 * BuyPerk spends one blessing, spawns the chosen item, plays the button's success and starts
 * PurchaseSequence; InPurchase rejects further purchases until that sequence ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GunDuchessControl : MonoBehaviour
{
    StrafeMan_Controller player;
    MeshRenderer myMesh;
    public StrafeButton[] buttons;
    public GameObject[] buttonItems;
    public Transform itemSpawnPos;
    public Text CreditsRemaining;
    public Text HeaderText;
    public GameObject Coin;
    public TimedEvent PurchaseEvent;
    bool InPurchase;
    /// <summary>
    /// -1 forces a refresh on the first Update, since an item count is not expected to be negative.
    /// </summary>
    int LastBlessings = -1;

    void Start()
    {
        player = StrafeMan_Controller.playerComponent;
        myMesh = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        int itemCount = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("DuchessBlessings");
        if (LastBlessings != itemCount)
        {
            LastBlessings = itemCount;
            if (itemCount <= 0)
            {
                // With no blessings the buttons are switched off together with their highlight and
                // flash layers.
                for (int x = 0; x < buttons.Length; x++)
                {
                    buttons[x].highlightLayer.SetActive(false);
                    buttons[x].flashLayer.SetActive(false);
                    buttons[x].enabled = false;
                }
                HeaderText.text = "BLESSING RESERVOIR EMPTY";
                HeaderText.gameObject.SetActive(true);
                Coin.SetActive(false);
            }
            else
            {
                for (int x = 0; x < buttons.Length; x++)
                {
                    buttons[x].enabled = true;
                }
                HeaderText.gameObject.SetActive(false);
                Coin.SetActive(true);
            }

            CreditsRemaining.text = (itemCount).ToString();
        }
    }

    public void BuyPerk(int i)
    {
        // Fails when no blessing is left or a purchase is still running; both play the button's
        // failure.
        if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("DuchessBlessings") >= 1 && !InPurchase)
        {
            InPurchase = true;
            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("DuchessBlessings", 1);
            // Syncing LastBlessings stops the next Update from seeing a change, so the empty
            // header and hidden coin wait until PurchaseSequence ends.
            LastBlessings = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("DuchessBlessings");
            CreditsRemaining.text = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("DuchessBlessings").ToString();
            if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("DuchessBlessings") <= 0)
            {
                for (int x = 0; x < buttons.Length; x++)
                {
                    buttons[x].highlightLayer.SetActive(false);
                    buttons[x].flashLayer.SetActive(false);
                    buttons[x].enabled = false;
                }
            }
            StartCoroutine(PurchaseSequence());
            // Index i picks matching entries in buttonItems and buttons; the item spawns turned
            // -90 degrees about forward at 0.6 scale.
            GameObject temp = Instantiate(buttonItems[i], itemSpawnPos.position, itemSpawnPos.rotation * Quaternion.AngleAxis(-90f, Vector3.forward)) as GameObject;
            temp.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            StartCoroutine(buttons[i].Success());

        }
        else
            StartCoroutine(buttons[i].Failure());
    }

    IEnumerator PurchaseSequence()
    {
        Strafe_Utils.PlayAudioAt("GunDuchess_Purchase", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);
        PurchaseEvent.StartTimer();

        // After 1.25 s the header blinks three times at 0.4 s steps, about 3.65 s in all.
        yield return new WaitForSeconds(1.25f);

        Coin.SetActive(false);
        HeaderText.text = "BLESSING DISPENSED";
        HeaderText.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        HeaderText.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.4f);

        HeaderText.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        HeaderText.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.4f);

        HeaderText.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        HeaderText.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.4f);


        // Shows the empty notice or brings the coin back, depending on the blessings left after
        // the purchase.
        if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("DuchessBlessings") <= 0)
        {
            HeaderText.text = "BLESSING RESERVOIR EMPTY";
            HeaderText.gameObject.SetActive(true);
        }
        else
        {
            Coin.SetActive(true);
        }

        // Only here can a new purchase start again.
        InPurchase = false;
    }
}
