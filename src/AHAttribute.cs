namespace XmlCommunicator
{
    /// <summary>
    /// třída reprezentující element atribut filtru
    /// </summary>
    public class AHAttribute
    {
        private string _Name;
        private AHRowType _RowType;
        private int _ClassID;

        /// <summary>
        /// název sloupce
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// typ sloupce (hlavní/slave)
        /// </summary>
        public AHRowType RowType
        {
            get { return _RowType; }
            set { _RowType = value; }
        }

        /// <summary>
        /// číslo třídy
        /// </summary>
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

    }
}
