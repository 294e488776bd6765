using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Data.SqlTypes;

namespace XmlCommunicator
{
    /// <summary>
    /// Abstraktní třída pro vytvoření a provedení různých typů zpráv.
    /// </summary>
    public abstract class XmlRequest
    {
        List<Record> _Records = new List<Record>();

        private AdHocFilter _AHFilter = null;

        /// <summary>
        /// kolekce záznamů, které procházejí XML zprávou.
        /// </summary>
        public List<Record> Records
        {
            get { return _Records; }
            set { _Records = value; }
        }

        /// <summary>
        /// ad-hoc filtr (filtr zkonstruovaný uživatelem pomocí objektů ze jmenného prostoru XmlCommunicator)
        /// </summary>
        public AdHocFilter AHFilter
        {
            get { return _AHFilter; }
            set { _AHFilter = value; }
        }

        /// <summary>
        /// metoda, která zapisuje samotné elementy záznamů do Xml zprávy, která bude odeslána na server.
        /// </summary>
        /// <param name="writer">XmlWriter instance</param>
        protected virtual void WriteRecords(XmlWriter writer)
        {
            foreach (Record record in _Records)
            {
                record.WriteRecord(writer);
            }
        }

        /// <summary>
        /// metoda, která vytváří xml filtry
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void WriteAdHocFilter(XmlWriter writer)
        {
            if (_AHFilter != null)
                _AHFilter.WriteFilter(writer);
        }

        /// <summary>
        /// metoda vracející instanci třídy XmlWriteSettings s požadovaným nastavením.
        /// </summary>
        /// <returns>instance třídy XmlWriterSettings</returns>
        public static XmlWriterSettings GetXmlWriterSettings()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();

            writerSettings.CheckCharacters = true;
            writerSettings.Indent = true;
            writerSettings.NewLineOnAttributes = true;

            return writerSettings;
        }

        public static string CleanInvalidXmlChars(string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;
            // From xml spec valid chars: 
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF. 
            string re = @"[\uD800-\uDBFF][\uDC00-\uDFFF]|[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD]";
            return System.Text.RegularExpressions.Regex.Replace(text, re,
                delegate(System.Text.RegularExpressions.Match m) { return m.Length == 2 ? m.Value : ""; });
        }

        /// <summary>
        /// Metoda pro získání vyplněného Xml zprávy. Xml zpráva je dále odesílána na server
        /// </summary>
        /// <returns>vrací řetězec obsahující vyplněnou zprávu</returns>
        public string GetXML()
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(builder, GetXmlWriterSettings()))
            {
                w.WriteStartDocument();

                w.WriteStartElement(MessageName());
                //metoda převzata od potomků. Každý potomek zapíše své vlastní atributy (právě zapisované XmlMessage element)
                WriteMessageAttributes(w);

                //polozky - každý potomek si je zapisuje po svém.
                WriteRecords(w);
                WriteAdHocFilter(w); //pokud je nastaven ad-hoc filtr

                w.WriteEndElement();

                w.WriteEndDocument();

                w.Close();
                return builder.ToString();
            }
        }


        /// <summary>
        /// metoda, která konstruuje odesílanou zprávu a potravuje ji na server.
        /// </summary>
        /// <param name="c">instance XmlConnector, která provádí odesílání</param>
        /// <returns></returns>
        public XmlResult Process(XmlConnector c)
        {
            string xResult = c.ProcessXml(GetXML());
            return new XmlResult(xResult);
        }

        /// <summary>
        /// Metoda, která zapisuje název požadavku/zprávy, v abstraktní umožňuje jednotlivým potomkům načíst si vlastní název
        /// </summary>
        /// <returns>string obsahující název operace</returns>
        internal abstract string MessageName();

        /// <summary>
        /// metoda, která zapisuje atributy pro daný XmlRequest, odpovídají potomkovi
        /// </summary>
        /// <param name="writer">instance xmlWriter</param>
        internal abstract void WriteMessageAttributes(XmlWriter writer);

    }
}
