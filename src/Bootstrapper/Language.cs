namespace Bootstrapper
{
    /// <summary>
    /// One dialog language. The language box of the welcome page lists these objects, so
    /// ToString gives the native name.
    /// </summary>
    public class Language
    {
        public string nativeName;
        public string englishName;
        public string twoLetterISOLanguageName;  // e.g. "de"
        public string msiLanguageCode;           // e.g. "de-de", names the transform <code>.mst
        public string langXmlCode;               // e.g. "DE", the language's element in stripped_lang.xml

        public Language(string nativeName, string englishName, string twoLetterISOLanguageName, string msiLanguageCode, string langXmlCode)
        {
            this.nativeName = nativeName;
            this.englishName = englishName;
            this.twoLetterISOLanguageName = twoLetterISOLanguageName;
            this.msiLanguageCode = msiLanguageCode;
            this.langXmlCode = langXmlCode;
        }

        public override string ToString()
        {
            return nativeName;
        }
    }
}
