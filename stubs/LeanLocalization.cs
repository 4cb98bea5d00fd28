// Stand-in for Lean.Localization: the current language and the translation of a phrase, read from
// the project's phrase table (Localization.json, shipped with the game's code).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        private static Dictionary<string, Dictionary<string, string>> phrases;

        /// <summary>
        /// The name of a language of the table.
        /// </summary>
        public static string CurrentLanguage = "English";

        public static string GetTranslationText(string phrase)
        {
            phrases ??= JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.json")));
            return phrases[CurrentLanguage][phrase];
        }
    }
}
