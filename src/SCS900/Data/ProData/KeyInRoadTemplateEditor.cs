using System.Linq;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// The template editor of the job's roads.
    /// </summary>
    public class KeyInRoadTemplateEditor : IKeyInRoadTemplateEditor
    {
        private readonly ProRoadDocument document;
        private ProRoad road;
        private double station;
        private bool active;

        public KeyInRoadTemplateEditor(ProRoadDocument document)
        {
            this.document = document;
        }

        public bool Activate(int roadId, int halId, double station)
        {
            road = document.Roads.FirstOrDefault(r => r.RoadID == roadId && r.HalID == halId);
            this.station = station;
            active = road != null;
            return active;
        }

        public void DeleteTemplate()
        {
            if (active && road.TemplateStations.ContainsKey(station))
            {
                road.TemplateStations[station] = null;
            }
        }

        public void Deactivate()
        {
            active = false;
        }

        public void DeleteXLinesAtStation()
        {
            if (road != null)
            {
                road.TemplateStations.Remove(station);
            }
        }
    }
}
