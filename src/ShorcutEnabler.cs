/*
 * Forces teleporter parts 2, 5 and 8 on in the cached save, then counts the owned parts in an
 * unbroken run from index 0, up to 12. Exactly one object is activated: three teleporters at 12,
 * two at 8 or more, one at 4 or more, otherwise none.
 */
using UnityEngine;

public class ShorcutEnabler : MonoBehaviour 
{
    public GameObject noTeleporters;
    public GameObject oneTeleporter;

    public GameObject twoTeleporters;
    public GameObject threeTeleporters;

    void OnEnable()
    {
        int active = 0;

        //always give you 3 teleporters
        STRAFESave.GetCachedSave().teleporterParts[2] = true;
        STRAFESave.GetCachedSave().teleporterParts[5] = true;
        STRAFESave.GetCachedSave().teleporterParts[8] = true;

        // A gap ends the count. With parts 0 and 1 owned and part 3 missing, the count is 3 and
        // gives noTeleporters, even though parts 5 and 8 are set. With parts 0 to 7 owned, the run
        // continues through forced part 8 and stops at 9.
        for (int i = 0; i < 12; i++)
        {
            if (STRAFESave.GetCachedSave().teleporterParts[i])
            {
                active += 1;
            }
            else
            {
                break;
            }
        }

        if (active >= 12)
        {
            threeTeleporters.SetActive(true);
            twoTeleporters.SetActive(false);
            oneTeleporter.SetActive(false);
            noTeleporters.SetActive(false);
        }
        else if (active >= 8)
        {
            threeTeleporters.SetActive(false);
            twoTeleporters.SetActive(true);
            oneTeleporter.SetActive(false);
            noTeleporters.SetActive(false);
        }
        else if(active >= 4)
        {
            threeTeleporters.SetActive(false);
            twoTeleporters.SetActive(false);
            oneTeleporter.SetActive(true);
            noTeleporters.SetActive(false);
        }
        else
        {
            threeTeleporters.SetActive(false);
            twoTeleporters.SetActive(false);
            oneTeleporter.SetActive(false);
            noTeleporters.SetActive(true);
        }
    }
}
