/*
 * Loads clips from Resources under "AudioClips/" plus the path the first time each is asked for,
 * and keeps them in a static dictionary shared by every caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoRefSFX : MonoBehaviour
{
    protected static Dictionary<string, AudioClip> DB = new Dictionary<string, AudioClip>();

    public static AudioClip GetClip(string Path)
    {
        if (DB == null)
            return null;

        // A cached null entry, from a load that found nothing, is loaded again on the next
        // request.
        if (DB.ContainsKey(Path)){
            if (DB[Path] == null)
            {
                DB[Path] = Resources.Load<AudioClip>("AudioClips/" + Path);
            }
        }else{
            DB.Add(Path, Resources.Load<AudioClip>("AudioClips/" + Path));
        }
        return DB[Path];
    }
}
