/*
 * Shows Lever and hides this object in two cases: in Start, when a certain file exists in the
 * game's data folder, and in TryGrantGun, when Steam reports the user subscribed to a given app.
 */
using UnityEngine;
using System.IO;
using Steamworks;
public class GrantWinGun : MonoBehaviour
{
    public GameObject Lever;
    protected bool FoundFile;
    public void TryGrantGun()
    {
        if (Steamworks.SteamApps.BIsSubscribedApp((AppId_t)629950))
        {
            Lever.SetActive(true);
            this.gameObject.SetActive(false);
        }
    }
    void Start()
    {
        string Attempt = Application.dataPath + "/" + @"b4db0yz.png";
        if (System.IO.File.Exists(Attempt))
        {
            Lever.SetActive(true);
            this.gameObject.SetActive(false);
        }
    }
}
