using System;

namespace XmlCommunicator
{
    /// <summary>
    /// třída reprezentující jeden filtrovací prvek filtru (podmínka pro atribut či relaci)
    /// </summary>
    public class AHItem
    {
        private int _EntityID;
        private AHLogicalOperator _LogicalOperator;
        private AHAttribute _Attribute;
        private AHRelation _Relation;
        private AHOperator _Operator;
        private string _ValueToCompare1;
        private string _ValueToCompare2;

        public AHItem()
        {

        }


        /// <summary>
        /// ID entity filtru
        /// </summary>
        public int EntityID
        {
            get { return _EntityID; }
            set { _EntityID = value; }
        }

        /// <summary>
        /// logický operátor filtrovacího prvku
        /// </summary>
        public AHLogicalOperator LogicalOperator
        {
            get { return _LogicalOperator; }
            set { _LogicalOperator = value; }
        }

        /// <summary>
        /// atribut filtru
        /// </summary>
        public AHAttribute Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        /// <summary>
        /// relace filtru (atribut a relace se nemůžou vypisovat zároveň, náleží jednomu nebo druhému.)
        /// </summary>
        public AHRelation Relation
        {
            get { return _Relation; }
            set { _Relation = value; }
        }

        /// <summary>
        /// operátor filtru
        /// </summary>
        public AHOperator Operator
        {
            get { return _Operator; }
            set { _Operator = value; }
        }

        /// <summary>
        /// první nastavená hodnota tohoto filtru
        /// </summary>
        public string Value1
        {
            get { return _ValueToCompare1; }
            set { _ValueToCompare1 = value; }
        }

        /// <summary>
        /// druhá nastavená hodnota tohoto filtru. Používá se pouze u operátoru between.
        /// </summary>
        public string Value2
        {
            get { return _ValueToCompare2; }
            set { _ValueToCompare2 = value; }
        }

    }
}
