using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// Třída reprezentující element relace a jeho atributy
    /// </summary>
    public class Relation
    {
        #region Constructors
        /// <summary>
        /// konstruktor pro vytvoření nové instance relace
        /// </summary>
        /// <param name="relId">číslo relace</param>
        /// <param name="orientation">orientace</param>
        /// <param name="triggerItemChangeEvents">trigger item change events</param>
        /// <param name="classId">číslo třídy, do které je relace navázaná</param>
        /// <param name="folderId">číslo složky, do které je relace vázaná</param>
        /// <param name="subjectIds">subject id záznamů relace</param>
        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents, int classId, int folderId, IEnumerable<SqlInt32> subjectIds)
            : this(relId, orientation, triggerItemChangeEvents)
        {
            foreach (SqlInt32 id in subjectIds)
            {
                if (!id.IsNull)
                {
                    Record record = new Record();
                    record.SubjectID = id.Value;
                    record.ClassID = classId;
                    record.FolderID = folderId;
                    this._Records.Add(record);
                }
            }
        }

        /// <summary>
        /// konstruktor pro vytvoření nové instance relace
        /// </summary>
        /// <param name="relId">číslo relace</param>
        /// <param name="orientation">orientace</param>
        /// <param name="triggerItemChangeEvents">trigger item change events</param>
        /// <param name="classId">číslo třídy, do které je relace navázaná</param>
        /// <param name="folderId">číslo složky, do které je relace vázaná</param>
        /// <param name="subjectId">subject id relace</param>
        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents, int classId, int folderId, int subjectId) : this(relId, orientation, triggerItemChangeEvents)
        {
            Record record = new Record();
            record.SubjectID = subjectId;
            record.ClassID = classId;
            record.FolderID = folderId;
            this._Records.Add(record);
        }
        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents) : this(relId, orientation, triggerItemChangeEvents, RelationAction.replace)
        {


        }
        private string _RelName = String.Empty;

        #endregion
        private List<Record> _Records = new List<Record>();

        /// <summary>
        /// konstruktor pro vytvoření nové instance relace
        /// </summary>
        /// <param name="relId">číslo relace</param>
        /// <param name="orientation">orientace</param>
        /// <param name="triggerItemChangeEvents">trigger item change events</param>
        /// <param name="action">typ akce (replace, add, remove)</param>
        public Relation(int relId, RelationSide orientation, bool triggerItemChangeEvents, RelationAction action)
        {
            RelId = relId;
            _Orientation = orientation;
            _TriggerItemChangeEvents = triggerItemChangeEvents;
            _Action = action;
        }
   

        /// <summary>
        /// metoda zapisující xml elementy relace
        /// </summary>
        /// <param name="wr">objekt XmlWriter</param>
        internal void WriteRelation(XmlWriter wr)
        {
            wr.WriteStartElement("RELATION");

            if (RelId > 0)
                wr.WriteAttributeString("RELID", RelId.ToString());
            else
                if (!String.IsNullOrEmpty(_RelName))
                wr.WriteAttributeString("RELNAME", _RelName);
            else
                throw new ArgumentException("Číslo vztahu nebo nazev musí být zadán");

            wr.WriteAttributeString("ORIENTATION", _Orientation == RelationSide.Right ? "R" : "L");

            if (_TriggerItemChangeEvents)
                wr.WriteAttributeString("triggerItemChangeEvents", "true");

            wr.WriteAttributeString("action", _Action.ToString());

            foreach (Record r in _Records)
            {
                r.WriteRecord(wr);
            }

            wr.WriteFullEndElement();
        }

        #region Properties

        /// <summary>
        /// číslo relace
        /// </summary>
        private int RelId;

        /// <summary>
        /// název vazby
        /// </summary>
        public string RelName
        {
          
            get { return _RelName;}
            set { _RelName = value; }
        }

        /// <summary>
        /// Kolekce záznamů odkazovaných vazbou
        /// </summary>
        public List<Record> Records
        {
              get { return _Records; }
        }

        /// <summary>
        /// číslo vazby
        /// </summary>
        public int RelationID
        {
            get { return RelId; }
        }

        /// <summary>
        /// určuje, zda-li se pojme akce add, replace, remove
        /// </summary>
        private RelationAction _Action;

        public RelationAction Action
        {
            get { return _Action; }
        }

        /// <summary>
        /// orientace vazby (left|right)
        /// </summary>
        private RelationSide _Orientation;

        public RelationSide Orientation
        {
            get { return _Orientation; }
        }

        /// <summary>
        /// atribut určující zda při uložení nastane událost spojená s vazbou
        /// </summary>
        private bool _TriggerItemChangeEvents;

        public bool TriggerItemChangeEvents
        {
            get { return _TriggerItemChangeEvents; }
            set { this._TriggerItemChangeEvents = value; }
        }

        #endregion
    }
}
