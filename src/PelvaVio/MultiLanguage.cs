using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace PelvaVio
{
    public static class MultiLanguage
    {
        /// <summary>
        /// Supported List of Languages
        /// </summary>
        public enum SupportedLanguages
        {
            English = 0,
            Russian = 1,
            Spanish = 2,
            French = 3,
            Italian = 4,
            German = 5,
        }

        public static SupportedLanguages CurrentLanguage = SupportedLanguages.English;
        private static bool _Loaded = false;
        private static TextTranslator _TextAssets;

        /// <summary>
        /// Loads the language file if needed and returns the given string.
        /// </summary>
        public static string ToLanguage(this string ConvertString)
        {
            // The file is read only once, on the first call; later calls skip the load entirely.
            if (!_Loaded)
            {
                LoadXML();
            }

            // The input comes back unchanged whatever CurrentLanguage is set to, so the loaded
            // file does not alter the result here.
            return ConvertString;
        }

        /// <summary>
        /// Loads a XML Language File.
        /// </summary>
        public static void LoadXML()
        {
            _TextAssets = TextTranslator.Load(Path.Combine(Application.dataPath, "Language.xml"));
            // The flag is set only after Load returns, so if Load throws, the next call tries to
            // load again.
            _Loaded = true;
        }
    }
}
