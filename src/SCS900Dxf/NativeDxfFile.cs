using System.Collections.Generic;

namespace SCS900DxfUnmanaged
{
    /// <summary>
    /// A DXF drawing being built: its layers with their colours and its entities, each a list of
    /// DXF group codes and values.
    /// </summary>
    public class NativeDxfFile
    {
        private readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        private readonly List<KeyValuePair<int, string>[]> entities = new List<KeyValuePair<int, string>[]>();

        /// <summary>The value of the drawing's $INSUNITS header: 6 metres, 2 feet, 21 US survey feet.</summary>
        public int InsertionUnits { get; set; }

        /// <summary>The layers by name, with their colour numbers (AutoCAD colour index).</summary>
        public IDictionary<string, int> Layers
        {
            get { return layers; }
        }

        /// <summary>The entities, each its group codes and values from "0 TYPE" on.</summary>
        public IList<KeyValuePair<int, string>[]> Entities
        {
            get { return entities; }
        }
    }
}
