// Stand-in for I2 Localization (I2.Loc): terms come from the text asset "I2Terms" in Resources ({"English": {"term": "text"}, "Spanish": {...}}).
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource
    {
        // No translation download in the stand-in.
        public void Import_Google(bool ForceUpdate)
        {
            Debug.Log("[I2] Import_Google skipped");
        }
    }

    public static class LocalizationManager
    {
        /// <summary>
        /// Setting the language only stores its name, which Get reads on each call; in I2
        /// Localization the setter also switches the active language and refreshes localized
        /// components, and nothing here does that.
        /// </summary>
        public static string CurrentLanguage { get; set; } = "English";
        public static List<LanguageSource> Sources = new List<LanguageSource> { new LanguageSource() };
    }

    public static class ScriptLocalization
    {
        static Dictionary<string, Dictionary<string, string>> terms;

        // The current language's text, else the English text, else the term name itself.
        public static string Get(string Term)
        {
            if (terms == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("I2Terms");
                terms = asset != null
                    ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(asset.text)
                    : new Dictionary<string, Dictionary<string, string>>();
                if (asset == null) Debug.LogWarning("[I2] Resources/I2Terms not found; terms show their names");
            }
            string text;
            foreach (string language in new[] { LocalizationManager.CurrentLanguage, "English" })
            {
                Dictionary<string, string> texts;
                if (language != null && terms.TryGetValue(language, out texts) && texts.TryGetValue(Term, out text))
                    return text;
            }
            return Term;
        }

        public static class ShareScreen
        {
            public static string ShareMsgTitle { get { return Get("ShareScreen/ShareMsgTitle"); } }
            public static string ShareMsgContent { get { return Get("ShareScreen/ShareMsgContent"); } }
        }

        public static class RankNames
        {
            public static string RankWord { get { return Get("RankNames/RankWord"); } }
        }
    }
}
