using System;
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// třída, reprezentující ad-hoc filtr, zformátovaný uživatelem
    /// </summary>
    public class AdHocFilter
    {
        private int _ClassID = 0;
        private int _FolderID = 0;

        private List<AHEntity> _Entities = new List<AHEntity>();
        private List<AHItem> _Items = new List<AHItem>();

        /// <summary>
        /// číslo třídy filtru
        /// </summary>
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        /// <summary>
        /// číslo složky
        /// </summary>
        public int FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        /// <summary>
        /// kolekce entit (viz popis AHEntity třídy)
        /// </summary>
        public List<AHEntity> Entities
        {
            get { return _Entities; }
            set { _Entities = value; }
        }
        
        /// <summary>
        /// kolekce jednotlivých filtrovacích prvků (viz popis AHItem třídy)
        /// </summary>
        public List<AHItem> Items
        {
            get { return _Items; }
            set { _Items = value; }
        }


        /// <summary>
        /// Konstruktor pro vytvoření nové instance třídy AdHocFilter
        /// </summary>
        public AdHocFilter()
        {

        }

        /// <summary>
        /// Konstruktor pro vytvoření nové instance třídy AdHocFilter
        /// </summary>
        /// <param name="folderID">číslo složky</param>
        /// <param name="classID">číslo třídy</param>
        public AdHocFilter(int folderID, int classID)
        {
            _FolderID = folderID;
            _ClassID = classID;
        }




        #region Metody

        /// <summary>
        /// metoda, která rozšiřuje kolekci Entities a převádí dodané parametry na AHEntity typ
        /// </summary>
        /// <param name="EntityID">číslo entity filtru</param>
        /// <param name="ClassID">číslo třídy</param>
        /// <param name="RelationID">číslo relace</param>
        /// <param name="RelSide">strana relace</param>
        public void NewRelation(int EntityID, int ClassID, int RelationID, RelationSide RelSide)
        {
            AHRelation relation = new AHRelation(RelationID, RelSide);
            AHEntity newEntity = new AHEntity(EntityID, ClassID, relation);
            _Entities.Add(newEntity);
        }

        /// <summary>
        /// metoda, která rozšiřuje kolekci Entities a převádí dodané parametry na AHEntity typ
        /// </summary>
        /// <param name="EntityID">číslo entity filtru</param>
        /// <param name="ClassID">číslo třídy</param>
        /// <param name="RelationID">číslo relace</param>
        /// <param name="RelSide">strana relace</param>
        /// <param name="parentID">číslo rodiče entity filtru</param>
        public void NewChildRelation(int EntityID, int ClassID, int RelationID, RelationSide RelSide, int parentID)
        {
            AHRelation relation = new AHRelation(RelationID, RelSide);
            AHEntity newEntity = new AHEntity(EntityID, ClassID, relation, parentID);
            _Entities.Add(newEntity);
        }

        /// <summary>
        /// metoda, která rozšiřuje kolekci Items a převádí dodané parametry na AHItem typ relace
        /// </summary>
        /// <param name="entityID">číslo entity filtru</param>
        /// <param name="RelationID">číslo relace</param>
        /// <param name="RelSide">strana relace</param>
        /// <param name="filterOperator">porovnávací operátor</param>
        /// <param name="value1">hodnota pro porovnání. V případě dodání libovolného objektu se volá metoda ToString</param>
        /// <param name="value2">v případě porovnání mezi hodnotami operátorem between sem lze uložit druhou porovnávací hodnotu (hodnota2 <= hodnota1 <= hodnota2)</param>
        public void AddFilterRelation(int entityID, int RelationID, RelationSide RelSide, AHOperator filterOperator, object value1, object value2)
        {
            AHItem newFilterRecord = new AHItem();

            newFilterRecord.EntityID = entityID;
            newFilterRecord.Operator = filterOperator;
            newFilterRecord.Value1 = value1 == null ? null : value1.ToString();
            newFilterRecord.Value2 = value2 == null ? null : value2.ToString();

            AHRelation relation = new AHRelation(RelationID, RelSide);
            newFilterRecord.Relation = relation;

            _Items.Add(newFilterRecord);
        }

        /// <summary>
        /// metoda, která rozšiřuje kolekci Items a převádí dodané parametry na AHItem typ atributu
        /// </summary>
        /// <param name="entityID">číslo entity filtru</param>
        /// <param name="classID">číslo třídy entity filtru (ne AdHocFilter)</param>
        /// <param name="rowType">typ sloupce (buďto hlavní nebo slave) (dodávat AHRowType hodnoty)</param>
        /// <param name="colName">název sloupce</param>
        /// <param name="filterOperator">porovnávací operátor</param>
        /// <param name="value1">hodnota pro porovnání. V případě dodání libovolného objektu se volá metoda ToString</param>
        /// <param name="value2">v případě porovnání mezi hodnotami operátorem between sem lze uložit druhou porovnávací hodnotu (hodnota2 <= hodnota1 <= hodnota2)
        /// </param>
        public void AddFilterAttribute(int entityID, int classID, AHRowType rowType, string colName, AHOperator filterOperator, object value1, object value2)
        {
            AHItem newFilterRecord = new AHItem();
            newFilterRecord.EntityID = entityID;
            newFilterRecord.Operator = filterOperator;
            newFilterRecord.Value1 = value1 == null ? null : value1.ToString();
            newFilterRecord.Value2 = value2 == null ? null : value2.ToString();

            AHAttribute newAttribute = new AHAttribute();
            newAttribute.Name = colName;
            newAttribute.RowType = rowType;
            newAttribute.ClassID = classID;
            newFilterRecord.Attribute = newAttribute;

            _Items.Add(newFilterRecord);
        }

        #endregion Metody

        internal virtual void WriteFilter(XmlWriter wr)
        {
            wr.WriteStartElement("FILTER");

            if (_FolderID > 0)
                wr.WriteAttributeString("FOLDERID", _FolderID.ToString());

            wr.WriteStartElement("definition");

            if (_ClassID > 0)
                wr.WriteAttributeString("classId", _ClassID.ToString());

            //kolekce entit
            if (this.Entities.Count > 0)
            {
                wr.WriteStartElement("entities");

                foreach (AHEntity entity in this.Entities)
                {
                    wr.WriteStartElement("entity");

                    if (entity.EntityID > 0)
                        wr.WriteAttributeString("id", entity.EntityID.ToString());
                    if (entity.ClassID > 0)
                        wr.WriteAttributeString("classId", entity.ClassID.ToString());
                    if (entity.ParentID > 0)
                        wr.WriteAttributeString("parentId", entity.ParentID.ToString());

                    if (entity.Relation != null)
                    {
                        wr.WriteStartElement("relation");

                        if (entity.Relation.RelationID > 0)
                            wr.WriteAttributeString("id", entity.Relation.RelationID.ToString());

                        wr.WriteAttributeString("side", entity.Relation.RelationSide == RelationSide.Left ? "left" : "right");

                        wr.WriteEndElement();
                    }
                    wr.WriteEndElement();
                }
                wr.WriteEndElement();
            }

            //kolekce polozek
            if (this.Items.Count > 0)
            {
                wr.WriteStartElement("items");

                foreach (AHItem item in this.Items)
                {
                    wr.WriteStartElement("item");

                    if (item.EntityID > 0)
                        wr.WriteAttributeString("entityId", item.EntityID.ToString());

                    if (item.Attribute != null)
                    {
                        if (!String.IsNullOrEmpty(item.Attribute.Name))
                        {
                            wr.WriteStartElement("attribute");
                            wr.WriteAttributeString("name", item.Attribute.Name);
                            wr.WriteAttributeString("rowType", item.Attribute.RowType == AHRowType.Master ? "master" : "slave");
                            if (item.Attribute.ClassID > 0)
                                wr.WriteAttributeString("classId", item.Attribute.ClassID.ToString());

                            wr.WriteEndElement();
                        }
                    }
                    else if (item.Relation != null)
                    {
                        wr.WriteStartElement("relation");

                        if (item.Relation.RelationID > 0)
                            wr.WriteAttributeString("id", item.Relation.RelationID.ToString());

                        wr.WriteAttributeString("side", item.Relation.RelationSide == RelationSide.Left ? "left" : "right");

                        wr.WriteEndElement();
                    }

                    switch (item.Operator)
                    {
                        case AHOperator.equal:
                        case AHOperator.greaterThan:
                        case AHOperator.greaterThanOrEqual:
                        case AHOperator.lessThan:
                        case AHOperator.lessThanOrEqual:
                        case AHOperator.notEqual:
                        case AHOperator.contains:
                        case AHOperator.doesNotContain:
                        case AHOperator.doesNotStartWith:
                        case AHOperator.startsWith:
                            wr.WriteStartElement("compareCondition");
                            wr.WriteAttributeString("operator", item.Operator.ToString());
                            wr.WriteStartElement("valueToCompare");
                            wr.WriteValue(item.Value1);
                            wr.WriteEndElement();
                            wr.WriteEndElement();
                            break;

                        case AHOperator.between:
                            wr.WriteStartElement("rangeCondition");
                            wr.WriteAttributeString("operator", item.Operator.ToString());
                            wr.WriteStartElement("minValue");
                            wr.WriteValue(item.Value1);
                            wr.WriteEndElement();
                            wr.WriteStartElement("maxValue");
                            wr.WriteValue(item.Value2);
                            wr.WriteEndElement();
                            wr.WriteEndElement();
                            break;

                        case AHOperator.notNull:
                        case AHOperator.Null:
                            wr.WriteStartElement("requiredFieldCondition");
                            wr.WriteAttributeString("operator", item.Operator.ToString());
                            wr.WriteEndElement();
                            break;
                    }

                    wr.WriteEndElement();
                }
                wr.WriteEndElement();
            }

            wr.WriteEndElement();
            wr.WriteEndElement();
        }
    }
}
