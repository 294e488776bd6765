/*
 * Builds the SEARCH message for one class. MessageName supplies the element name and
 * WriteMessageAttributes its content. That content is CLASSID, then the stored filter, the sort
 * order and the column conditions, each written only when set and in that order.
 */
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator.Search
{
    /// <summary>
    /// Zpráva SEARCH: vyhledá záznamy třídy podle uloženého filtru, podmínek na sloupce a seřadí je.
    /// </summary>
    public class XmlSearch : XmlRequest
    {
        private int _ClassID;
        private BigFilter _Filter;
        private SortOrder _SortOrder;
        /// <summary>
        /// Keyed by column name, so each column carries at most one condition; it starts empty, and
        /// a null set later is skipped when writing.
        /// </summary>
        private Dictionary<string, FilterCondition> _RowFilter = new Dictionary<string, FilterCondition>();

        /// <summary>
        /// číslo třídy
        /// </summary>
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        /// <summary>
        /// uložený filtr
        /// </summary>
        public BigFilter Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }

        /// <summary>
        /// pořadí výsledku
        /// </summary>
        public SortOrder SortOrder
        {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }

        /// <summary>
        /// podmínky na sloupce (název sloupce, podmínka)
        /// </summary>
        public Dictionary<string, FilterCondition> RowFilter
        {
            get { return _RowFilter; }
            set { _RowFilter = value; }
        }

        internal override string MessageName()
        {
            return "SEARCH";
        }

        internal override void WriteMessageAttributes(XmlWriter writer)
        {
            // Must come first, since an XmlWriter accepts attributes only before the current
            // element's first child; an unset ClassID goes out as 0.
            writer.WriteAttributeString("CLASSID", _ClassID.ToString());
            if (_Filter != null)
                _Filter.writeFilter(writer);
            if (_SortOrder != null)
                _SortOrder.writeXML(writer);
            if (_RowFilter != null && _RowFilter.Count > 0)
            {
                writer.WriteStartElement("rowFilter");
                // Dictionary order gives the order of column elements; a null condition throws
                // NullReferenceException at WriteRowFilterItem.
                foreach (KeyValuePair<string, FilterCondition> item in _RowFilter)
                {
                    writer.WriteStartElement("column");
                    writer.WriteAttributeString("name", item.Key);
                    // For key City with CompareFilterCondition(Equal, "Brno") this yields column
                    // name="City" wrapping compareCondition operator="Equal" with valueToCompare
                    // Brno.
                    item.Value.WriteRowFilterItem(writer);
                    writer.WriteFullEndElement();
                }
                writer.WriteFullEndElement();
            }
        }
    }
}
