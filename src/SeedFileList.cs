using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Picks run seeds from seeds.txt in the persistent data folder.
/// </summary>
public class SeedFileList
{
    public static bool DoesSeedFileExist
    {
        get
        {
            string path = Application.persistentDataPath + "/seeds.txt";
            return File.Exists(path);
        }
    }
    public static HashSet<string> usedSeeds= new HashSet<string>();


    public static string RandomSeedFromList
    {
        get
        {
            string[] seeds = File.ReadAllLines(Application.persistentDataPath + "/seeds.txt");
            // Seeded from the current millisecond (0 to 999), so only 1000 distinct pick sequences
            // are possible.
            UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
            string bestSeed = seeds[UnityEngine.Random.Range(0,seeds.Length)];
            Debug.Log(usedSeeds.Count+"seeds used");
            // History is cleared once every usable seed (longer than 2 characters) has been used.
            if(!seeds.Any(x => x.Length > 2 && !usedSeeds.Contains(x)))
            {
                usedSeeds = new HashSet<string>();
            }
            // Rerolls while the pick is 2 characters or shorter or has been used already.
            while(seeds.Any(x => x.Length > 2) && (bestSeed.Length <= 2 || usedSeeds.Contains(bestSeed)))
            {
                bestSeed = seeds[UnityEngine.Random.Range(0,seeds.Length)];
            }
            usedSeeds.Add(bestSeed);
            return bestSeed;
        }
    }
    
}
