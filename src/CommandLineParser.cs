/*
 * Reads optional -seed and -mod switches from the process command line, lazily on the first read
 * of Seed, so mod stays null until then. Arguments are lowercased first, so switches match in any
 * case. A parsable integer after -seed sets the seed, and the last valid one wins. Each parsable
 * integer after -mod is cast to LevelGenManager.RunMod and added to a fresh ModSet. Values that
 * fail to parse are logged and ignored.
 */
using UnityEngine;
using System;


public class CommandLineParser
{
    private static bool initialized = false;

    private static int? seed;
    public static ModSet mod;

    /// <summary>
    /// Null when no valid -seed value was given.
    /// </summary>
    public static int? Seed
    {
        get
        {
            // Parsed once; later reads keep the same seed and mod.
            if(!initialized)
            {
                ProcessCommandLine();
                initialized = true;
            }
            return seed;
        }
    }

    private static void ProcessCommandLine()
    {
        mod = new ModSet();

        string[] args = System.Environment.GetCommandLineArgs();
        for (var i = 0; i < args.Length; i++) args[i] = args[i].ToLower();

        for (var i = 0; i < args.Length; i++)
        {
            if (args[i].Length == 0) continue;

            if (args[i] == "-seed")
            {
                // A trailing -seed with no following argument is ignored.
                if(i+1 < args.Length)
                {
                    string seedText = args[i + 1];
                    int seedVal = 0;
                    if (!int.TryParse(seedText, out seedVal))
                    {
                        Debug.Log("Unable to parse -seed argument '"+seedText+"'");
                    } else
                    {
                        seed = seedVal;
                    }
                }
            }
            // The value after a switch is not skipped, so it is also tested as a switch on the
            // next iteration.
            if (args[i] == "-mod" && i + 1 < args.Length)
            {
                string modText = args[i + 1];
                int modVal = 0;
                if (!int.TryParse(modText, out modVal))
                {
                    Debug.Log("Unable to parse mod '" + modText + "'");
                }
                else
                {
                    mod.addMod((LevelGenManager.RunMod)modVal);

                }

            }
        }
    }
}
