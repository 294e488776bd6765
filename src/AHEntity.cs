namespace XmlCommunicator
{
    /// <summary>
    /// třída, která reprezentuje element entita vytvařeného filtru
    /// </summary>
    public class AHEntity
    {
        private int _EntityID;
        private int _ClassID;
        private int _ParentID;
        private AHRelation _Relation;

        /// <summary>
        /// konstruktor pro vytvoření nové instance entity
        /// </summary>
        /// <param name="entityID">ID entity</param>
        /// <param name="classID">číslo třídy</param>
        /// <param name="relation">relace</param>
        public AHEntity(int entityID, int classID, AHRelation relation)
        {
            _EntityID = entityID;
            _ClassID = classID;
            _Relation = relation;
        }

        /// <summary>
        /// konstruktor pro vytvoření nové instance entity
        /// </summary>
        /// <param name="entityID">ID entity</param>
        /// <param name="classID">číslo třídy</param>
        /// <param name="relation">relace</param>
        /// <param name="parentID">číslo entity nadřazeného elementu</param>
        public AHEntity(int entityID, int classID, AHRelation relation, int parentID) : this(entityID, classID, relation)
        {
            _ParentID = parentID;
        }


        /// <summary>
        /// ID entity. Každé entitě musí být přiřazeno číslo, kterým se na ni můžeme odvolávat pro případné podmínky filtru (čísla se vymýšlejí libovolně s tim, že dané číslo pro filtr unikátní)
        /// </summary>
        public int EntityID
        {
            get { return _EntityID; }
            set { _EntityID = value; }
        }

        /// <summary>
        /// číslo třídy
        /// </summary>
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        /// <summary>
        /// číslo entity rodiče (id entity, ze které je tato entita potomkem)
        /// </summary>
        public int ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }

        /// <summary>
        /// relace entity
        /// </summary>
        public AHRelation Relation
        {
            get { return _Relation; }
            set { _Relation = value; }
        }
    }
}
