/*
 * Represents a named permute with a capacity inside a block type, holding ordered lists of named
 * input and output net connections. Lookups by name scan these lists. Serialization writes one in
 * or out element for each connection whose net is set. GetNets and ReplaceNet let callers list the
 * connected nets and swap one net object for another across both lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;



namespace NorleNo.Device.FitLib.Tools.Router
{
    public class CySjPermute : NorleNo.Device.FitLib.Tools.Router.ICySjNetAcceptor
    {
        public String Name { get; private set; }
        public Int32 Capacity { get; set; }
        public CySjBlockType Owner { get; private set; }

        /// <summary>
        /// These are lists rather than dictionaries, so a name may appear more than once and entry
        /// order is kept; lookups return the first match.
        /// </summary>
        private List<KeyValuePair<String, CySjNet>> Inputs { get; set; }
        private List<KeyValuePair<String, CySjNet>> Outputs { get; set; }

        public Boolean HasInputAndOutputConnections
        {
            // Counts entries, including ones whose net is null.
            get { return Inputs.Count > 0 && Outputs.Count > 0; }
        }

        public CySjPermute(String name, Int32 capacity, CySjBlockType owner)
        {
            Name = name;
            Inputs = new List<KeyValuePair<String,CySjNet>>();
            Outputs = new List<KeyValuePair<String, CySjNet>>();
            Owner = owner;
            Capacity = capacity;
        }

        public void AddInput(String name, CySjNet net)
        {
            Inputs.Add(new KeyValuePair<String, CySjNet>(name, net));
        }
        public void AddOutput(String name, CySjNet net)
        {
            Outputs.Add(new KeyValuePair<String, CySjNet>(name, net));
        }

        public CySjNet GetInput(String name)
        {
            for (Int32 i = 0; i < Inputs.Count; i++)
            {
                if (Inputs[i].Key == name)
                    return Inputs[i].Value;
            }
            // Null means no input has that name, but an entry that holds a null net also returns
            // null.
            return null;
        }
        public CySjNet GetOutput(String name)
        {
            for (Int32 i = 0; i < Outputs.Count; i++)
            {
                if (Outputs[i].Key == name)
                    return Outputs[i].Value;
            }
            return null;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("permute");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("capacity", Capacity.ToString());
            foreach (KeyValuePair<String, CySjNet> entry in Inputs)
            {
                // Entries with a null net are left out of the XML, although GetNets still yields
                // them.
                if (entry.Value != null)
                {
                    writer.WriteStartElement("in");
                    writer.WriteAttributeString("name", entry.Key);
                    writer.WriteAttributeString("net", entry.Value.Name);
                    writer.WriteEndElement();
                }
            }
            foreach (KeyValuePair<String, CySjNet> entry in Outputs)
            {
                if (entry.Value != null)
                {
                    writer.WriteStartElement("out");
                    writer.WriteAttributeString("name", entry.Key);
                    writer.WriteAttributeString("net", entry.Value.Name);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public System.Collections.Generic.IEnumerable<CySjNet> GetNets()
        {
            // Inputs come first, then outputs, in list order; null nets and repeated nets are
            // yielded as stored.
            foreach (KeyValuePair<String, CySjNet> entry in Inputs)
                yield return entry.Value;

            foreach (KeyValuePair<String, CySjNet> entry in Outputs)
                yield return entry.Value;

            yield break;
        }

        /// <summary>
        /// Replaced entries are appended again and the originals removed, so they move to the end
        /// of the list. For example, inputs [(a,N1),(b,N2)] with N1 replaced by N3 become
        /// [(b,N2),(a,N3)].
        /// </summary>
        public void ReplaceNet(CySjNet origNet, CySjNet newNet)
        {
            // Without this guard the appended copies would still equal origNet, and RemoveAll
            // would delete them along with the originals, dropping the connections.
            if (newNet != origNet)
            {
                // FindAll returns a separate list, so appending to Inputs inside the loop does not
                // disturb the enumeration.
                foreach (KeyValuePair<String, CySjNet> pair in Inputs.FindAll(p => p.Value == origNet))
                    Inputs.Add(new KeyValuePair<String, CySjNet>(pair.Key, newNet));
                Inputs.RemoveAll(p => p.Value == origNet);
                foreach (KeyValuePair<String, CySjNet> pair in Outputs.FindAll(p => p.Value == origNet))
                    Outputs.Add(new KeyValuePair<String, CySjNet>(pair.Key, newNet));
                Outputs.RemoveAll(p => p.Value == origNet);
            }
        }
    }
}
