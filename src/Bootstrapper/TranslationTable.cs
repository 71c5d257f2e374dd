using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Bootstrapper
{
    /// <summary>
    /// The texts of stripped_lang.xml: one element per "~" key, holding one child element per
    /// language, named by its langXmlCode (&lt;text key="~ButtonNext"&gt;&lt;ENUS&gt;Next&lt;/ENUS&gt;...).
    /// </summary>
    public class TranslationTable
    {
        public Language[] Languages;
        public int IndexOfEnglish;

        /// <summary>
        /// English until another language is chosen; the silent install reads it without a choice.
        /// </summary>
        public Language currentLanguage;

        // langXmlCode -> key -> text
        private readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();

        public TranslationTable(Language[] languages)
        {
            Languages = languages;
            IndexOfEnglish = Math.Max(0, Array.FindIndex(languages, l => l.twoLetterISOLanguageName == "en"));
            if (languages.Length > 0)
                currentLanguage = languages[IndexOfEnglish];
        }

        public void InitTranslations(Stream xmlStream)
        {
            if (xmlStream == null)
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(xmlStream);
            foreach (XmlElement textElement in doc.DocumentElement.SelectNodes("text"))
            {
                string key = textElement.GetAttribute("key");
                foreach (XmlNode node in textElement.ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element)
                        continue;
                    Dictionary<string, string> languageTexts;
                    if (!texts.TryGetValue(node.Name, out languageTexts))
                        texts[node.Name] = languageTexts = new Dictionary<string, string>();
                    languageTexts[key] = node.InnerText;
                }
            }
        }

        /// <summary>
        /// Selects the language with this langXmlCode (e.g. "DE"); an unknown code changes nothing.
        /// </summary>
        public void SetCurrentLanguage(string langXmlCode)
        {
            foreach (Language language in Languages)
            {
                if (language.langXmlCode == langXmlCode)
                    currentLanguage = language;
            }
        }

        /// <summary>
        /// The current language's text, else the English one, else the key itself.
        /// </summary>
        public string GetTranslation(string key)
        {
            string text;
            if (currentLanguage != null && TryGetText(currentLanguage.langXmlCode, key, out text))
                return text;
            if (Languages.Length > 0 && TryGetText(Languages[IndexOfEnglish].langXmlCode, key, out text))
                return text;
            return key;
        }

        private bool TryGetText(string langXmlCode, string key, out string text)
        {
            Dictionary<string, string> languageTexts;
            text = null;
            return texts.TryGetValue(langXmlCode, out languageTexts) && languageTexts.TryGetValue(key, out text);
        }
    }
}
