/*
 * Reads an XML file once into one text dictionary per language code, then answers lookups by text
 * ID from whichever language SetLanguage last chose. Until SetLanguage succeeds, and again after
 * Dispose, no language is active and Translate gives null for every ID.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Zallevia.FCT.PlugInImplementation.SBOX_M.Base.Translation
{
    // A host that translates texts by ID.
    public interface ITranslation_Host
    {
        string Translate(String strID, String strDefault);
    }

    // ----------------------------------------------------------------------
    // Summary:
    //     The texts of TranslationTable.xml, one set per language
    //
    // Description:
    //     <TranslationTable><Language Code="EN"><Text ID="...">...</Text>
    //     </Language></TranslationTable>
    // ----------------------------------------------------------------------
    public class TranslationTable : IDisposable
    {
        /// <summary>
        /// Key is the Code attribute of a Language element; its value maps each Text's ID attribute
        /// to that element's inner text.
        /// </summary>
        private Dictionary<String, Dictionary<String, String>> m_oLanguages = new Dictionary<String, Dictionary<String, String>>();
        private Dictionary<String, String> m_oActiveTexts = null;

        public TranslationTable(String strPath)
        {
            XmlDocument oDocument = new XmlDocument();
            oDocument.Load(strPath);
            foreach (XmlElement oLanguage in oDocument.DocumentElement.SelectNodes("Language"))
            {
                Dictionary<String, String> oTexts = new Dictionary<String, String>();
                foreach (XmlElement oText in oLanguage.SelectNodes("Text"))
                {
                    // The indexer, unlike Add, lets a repeated ID (and below, a repeated language
                    // code) replace the earlier entry instead of throwing, so the last one in the
                    // file wins.
                    oTexts[oText.GetAttribute("ID")] = oText.InnerText;
                }
                m_oLanguages[oLanguage.GetAttribute("Code")] = oTexts;
            }
        }

        // Throws for a language that the table does not hold.
        public void SetLanguage(String strLanguage)
        {
            // The lookup is case-sensitive: with Code="EN" in the file, SetLanguage("en") throws.
            if (!m_oLanguages.ContainsKey(strLanguage))
            {
                throw new ArgumentException("Language not in translation table: " + strLanguage);
            }
            // Shares the stored dictionary rather than copying it; a call that throws above leaves
            // the previous language active.
            m_oActiveTexts = m_oLanguages[strLanguage];
        }

        // Returns null for an ID that the active language lacks.
        public String Translate(String strID)
        {
            String strText = null;
            if (m_oActiveTexts != null)
            {
                m_oActiveTexts.TryGetValue(strID, out strText);
            }
            return strText;
        }

        public void Dispose()
        {
            m_oLanguages.Clear();
            m_oActiveTexts = null;
        }
    }
}
