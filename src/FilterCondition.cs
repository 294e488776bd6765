using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace XmlCommunicator
{
	/// <summary>
	/// Describes the sort order of a result set.
	/// </summary>
	public class SortOrder
	{
		private List<SortColumn> _SortColumns = new List<SortColumn>();

		/// <summary>
		/// Collection of SortColumn that describes client sort order.
		/// </summary>
		public List<SortColumn> BrowseSortColumns
		{
			get { return _SortColumns; }
			set { _SortColumns = value; }
		}
		internal void writeXML(XmlWriter w)
		{
			if (_SortColumns.Count > 0)
			{
				w.WriteStartElement("sortOrder");
				w.WriteStartElement("sortColumns");
				foreach (SortColumn sortCol in _SortColumns)
				{
					sortCol.WriteXML(w);
				}
				w.WriteFullEndElement();
				w.WriteFullEndElement();
			}
		}
	} //END class SortOrder

	/// <summary>
	/// Information about the sorting for a specified column.
	/// </summary>
	public class SortColumn
	{
		private string _ColName;
		internal int _ColumnIndex = -1;
		internal SortDirection _sort;

		/// <summary>
        /// Inicializuje novou instanci třídy SortColumn.
		/// </summary>
		public SortColumn() { }

		/// <summary>
        /// Inicializuje novou instanci třídy SortColumn.
		/// </summary>
        /// <param name="columnName">Název sloupce.</param>
        /// <param name="sort">Směr řazení.</param>
		public SortColumn(string columnName, SortDirection sort)
		{
			_ColName = columnName;
			_sort =  sort;
		}

		/// <summary>
		/// Gets or sets the column name.
		/// </summary>
		public string ColumnName
		{
			get { return _ColName; }
			set { _ColName = value; }
		}

		/// <summary>
		/// Gets or sets the column high-level position in the result set.
		/// </summary>
		/// <remarks>Only one SortColumn in a SortOrder by ColumnName OR by ColumnIndex.</remarks>
		public int ColumnIndex
		{
			get { return _ColumnIndex; }
			set { _ColumnIndex = value; }
		}

		/// <summary>
		/// Gets or sets sort direction.
		/// </summary>
		public SortDirection Sort
		{
            get { return _sort; }
            set { _sort = value; }
		}

		internal void WriteXML(XmlWriter w)
		{
			w.WriteStartElement("sortColumn");
			if (_ColumnIndex >= 0)
				w.WriteAttributeString("columnIndex", _ColumnIndex.ToString());
			else
				w.WriteAttributeString("columnName", _ColName);
			w.WriteAttributeString("direction", _sort == SortDirection.Descending ? "desc" : "asc");
			w.WriteEndElement();
		}
	} //END class SortColumn

	/// <summary>
	/// Base class for filter condition.
	/// </summary>
    public abstract class FilterCondition
    {
        /// <summary>
        /// Získá nastavnení operátoru.
        /// </summary>
        public abstract string GetCondition();

        /// <summary>
        /// Získá hodnotu k porovnání.
        /// </summary>
        /// <value>The filter value.</value>
        public object FilterValue
        {
            get
            {
                return _value;
            }
        }

        protected object _value;

        internal abstract string ConditionElementName { get; }
        internal abstract string ValueElementName { get; }

        internal void WriteRowFilterItem(XmlWriter wr)
        {
            wr.WriteStartElement(ConditionElementName);
            wr.WriteAttributeString("operator", GetCondition());
            wr.WriteElementString(ValueElementName, Convert.ToString(_value));
            wr.WriteFullEndElement();
        }
    }

    /// <summary>
    /// Represents LIKE filter condition.
    /// </summary>
    public sealed class LikeFilterCondition : FilterCondition
    {
        LikeOperator _op;

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public LikeOperator Operator
        {
            get { return _op; }
            set { _op = value; }
        }

        /// <summary>
        /// Initializes a new instance of the LikeFilterCondition class.
        /// </summary>
        /// <param name="likeoperator">Operator.</param>
        /// <param name="value">Filter value.</param>
        public LikeFilterCondition(LikeOperator likeoperator, object value)
            : this()
        {
            this._op = likeoperator;
            this._value = value;
        }


        /// <summary>
        /// Initializes a new instance of the LikeFilterCondition class.
        /// </summary>
        public LikeFilterCondition() : base()
        {
            _op = LikeOperator.StartsWith;
        }

        /// <summary>
        /// Gets the like condition.
        /// </summary>
        public override string GetCondition()
        {
            return _op.ToString();
        }

        /// <summary>
        /// Element name.
        /// </summary>
        internal override string ConditionElementName
        {
            get
            {
                return "likeCondition";
            }
        }

        /// <summary>
        /// Value element name.
        /// </summary>
        internal override string ValueElementName
        {
            get
            {
                return "value";
            }
        }
    }

    /// <summary>
    /// Represents Comparing filter.
    /// </summary>
    public sealed class CompareFilterCondition : FilterCondition
    {
        CompareOperator _op;

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public CompareOperator Operator
        {
            get { return _op; }
            set { _op = value; }
        }

        /// <summary>
        /// Initializes a new instance of the CompareFilterCondition class.
        /// </summary>
        /// <param name="compareOperator">Operator.</param>
        /// <param name="value">Value to compare</param>
        public CompareFilterCondition(CompareOperator compareOperator, object value)
            : this()
        {
            this._op = compareOperator;
            this._value = value;
        }

        /// <summary>
        /// Initializes a new instance of the CompareFilterCondition class.
        /// </summary>
        public CompareFilterCondition()
            : base()
        {
            this._op = CompareOperator.Equal;
        }

        public override string GetCondition()
        {
            if (_op == CompareOperator.None) return String.Empty;

            return _op.ToString();
        }

        /// <summary>
        /// Element name.
        /// </summary>
        internal override string ConditionElementName
        {
            get
            {
                return "compareCondition";
            }
        }

        /// <summary>
        /// Value element name.
        /// </summary>
        internal override string ValueElementName
        {
            get { return "valueToCompare"; }
        }
    }
} //END namespace XmlCommunicator
