using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// One side of a road template: its nodes going out from the centre line, each a width and a
    /// grade (percent, rising outward positive) on from the node before (a node of width 0, a
    /// vertical face, holds its rise in metres in place of the grade), and the tie slopes at the
    /// outer node (percent, cut rising and fill falling outward), each optional.
    /// </summary>
    public class ProTemplateSide
    {
        public ProTemplateSide()
        {
            NodeNames = new List<string>();
            Widths = new List<double>();
            Grades = new List<double>();
        }

        public List<string> NodeNames { get; private set; }

        public List<double> Widths { get; private set; }

        public List<double> Grades { get; private set; }

        public double? CutPercent { get; set; }

        public double? FillPercent { get; set; }

        /// <summary>The offset of node k out from the centre line; node -1 is the centre line.</summary>
        public double Offset(int k)
        {
            double offset = 0.0;
            for (int i = 0; i <= k; i++)
            {
                offset += Widths[i];
            }
            return offset;
        }

        /// <summary>The elevation of node k above the centre line; node -1 is the centre line.</summary>
        public double Rise(int k)
        {
            double rise = 0.0;
            for (int i = 0; i <= k; i++)
            {
                rise += NLMath.IsZeroDistance(Widths[i]) ? Grades[i] : Widths[i] * Grades[i] / 100.0;
            }
            return rise;
        }
    }
}
