/*
 * Groups Slave entries under one action and writes them as a SLAVES element inside a record;
 * Record keeps one instance and calls WriteSlave during its own write.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// kolekce entities
    /// </summary>
    public class Slaves
    {

        List<Slave> _Slaves = new List<Slave>();
        SlavesAction _action;
        /// <summary>
        /// typ akce pro entries
        /// </summary>
        public SlavesAction Action
        {
            get { return _action; }
            set { _action = value; }
        }


        /// <summary>
        /// kolekce entities patřicích do entries
        /// </summary>
        public List<Slave> Entries
        {
            get { return _Slaves; }
            set { _Slaves = value; }
        }

        public Slaves(SlavesAction action)
        {
            this._action = action;
        }

        public Slaves()
            : this(SlavesAction.Replace)
        {
        }

        internal void WriteSlave(XmlWriter wr)
        {
            // An empty list writes nothing at all, not even an empty SLAVES element.
            if (_Slaves.Count > 0)
            {


                wr.WriteStartElement("SLAVES");

                // Replace is the default and is implied by leaving the attribute out; any other
                // action is written as its lowercased enum name.
                if (_action != SlavesAction.Replace)
                    wr.WriteAttributeString("action", _action.ToString().ToLower());

                foreach (Slave e in _Slaves)
                    e.WriteSlave(wr);

                wr.WriteFullEndElement();
            }
        }
    }
}
