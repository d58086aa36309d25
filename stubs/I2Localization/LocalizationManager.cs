// Stand-in for I2 Localization (I2.Loc): English terms loaded from a flat JSON file; a missing term translates to its name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> terms = new Dictionary<string, string>();

        public static event Action OnLocalizeEvent;

        // Stand-in only: reads { "Term": "English text", ... } and re-localizes every listener.
        public static void LoadTerms(string path)
        {
            terms = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            if (OnLocalizeEvent != null)
                OnLocalizeEvent();
        }

        public static string GetTranslation(string Term)
        {
            string text;
            return Term != null && terms.TryGetValue(Term, out text) ? text : Term;
        }

        public static string GetTermTranslation(string Term)
        {
            return GetTranslation(Term);
        }
    }
}
