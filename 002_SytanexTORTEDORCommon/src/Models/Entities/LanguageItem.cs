using System.Collections.Generic;
using Sytanex.TORTEDOR.Services.Language;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A language the console offers: the culture name kept in Profile.Culture and the name shown.
    /// Texts with no translation in a language come from the English resources.
    /// </summary>
    public class LanguageItem
    {
        public string Culture { get; set; }

        public string Name { get; set; }

        public static List<LanguageItem> GetLanguages()
        {
            return new List<LanguageItem>
            {
                new LanguageItem { Culture = LanguageFile.LanguageEn, Name = "English" },
                new LanguageItem { Culture = "de-DE", Name = "Deutsch" },
                new LanguageItem { Culture = "es-ES", Name = "Español" },
                new LanguageItem { Culture = "fr-FR", Name = "Français" },
                new LanguageItem { Culture = "pt-BR", Name = "Português" }
            };
        }
    }
}
