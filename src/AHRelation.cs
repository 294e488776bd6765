namespace XmlCommunicator
{
    /// <summary>
    /// třída, reprezentující parametry elementu relace pro filtr.
    /// </summary>
    public class AHRelation
    {
        private int _RelationID;
        private RelationSide _RelationSide;

        public AHRelation()
        {
        }

        public AHRelation(int relationID, RelationSide relationSide)
        {
            _RelationID = relationID;
            _RelationSide = relationSide;
        }


        /// <summary>
        /// číslo relace
        /// </summary>
        public int RelationID
        {
            get { return _RelationID; }
            set { _RelationID = value; }
        }

        /// <summary>
        /// strana relace (left|right)
        /// </summary>
        public RelationSide RelationSide
        {
            get { return _RelationSide; }
            set { _RelationSide = value; }
        }
    }
}
