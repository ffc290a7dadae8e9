using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    /// <summary>
    /// A resource whose texts are kept per locale ("pl_PL") in translations.
    /// </summary>
    public class Translatable<T> where T : class
    {
        public Dictionary<string, T> translations { get; set; }

        public T GetTranslation(string lang)
        {
            T translation = null;
            if (lang != null)
            {
                translations?.TryGetValue(lang, out translation);
            }
            return translation;
        }
    }
}
