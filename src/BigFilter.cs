using System.Xml;
using System.Xml.Serialization;

namespace XmlCommunicator
{
	/// <summary>
	/// Filtr pro vyhledávání ve velkém plainu.
	/// </summary>
	public class BigFilter
	{
		int _FilterID;
		int _FolderID=0;

		/// <summary>
		/// Konstruktor třídy.
		/// </summary>
		public BigFilter()
		{
		}

		/// <summary>
		/// Konstruktor s ID filtru.
		/// </summary>
		/// <param name="filterID">Systémové ID filtru.</param>
		public BigFilter(int filterID)
		{
			_FilterID = filterID;
		}

		/// <summary>
		/// Gets or sets the system Filter ID.
		/// </summary>
		public int FilterID
		{
			get { return _FilterID; }
			set { _FilterID = value; }
		}

		/// <summary>
		/// Gets or sets the system Folder ID.
		/// </summary>
		public int FolderID
		{
			get { return _FolderID; }
			set { _FolderID = value; }
		}

		internal void writeFilter(XmlWriter w)
		{
			w.WriteStartElement("FILTER");

			w.WriteAttributeString("FILTERID", _FilterID.ToString());
			w.WriteAttributeString("FOLDERID", _FolderID.ToString());
			
			w.WriteEndElement();
		}

	} //END class BigFilter
} //END namespace XmlCommunicator
