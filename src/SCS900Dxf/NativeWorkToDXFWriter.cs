using System;
using System.Collections.Generic;
using System.Globalization;
using Brimeto.Notelib;

namespace SCS900DxfUnmanaged
{
    /// <summary>
    /// Turns job geometry into DXF entities of a drawing: arcs and circles, each on the layer
    /// named for it.
    /// </summary>
    public sealed class NativeWorkToDXFWriter : IDisposable
    {
        private const int WhiteColour = 7;

        private NativeDxfFile file;
        private string format = "0.000";
        private string lastLayer = "0";

        /// <summary>
        /// Starts writing into the drawing, in the job's survey unit (0 metres, 1 international
        /// feet, 2 US survey feet) with the decimals given.
        /// </summary>
        public void StartConversion(int surveyUnit, int decimals, NativeDxfFile dxfFile)
        {
            file = dxfFile;
            file.InsertionUnits = surveyUnit == 1 ? 2 : surveyUnit == 2 ? 21 : 6;
            format = "0." + new string('0', Math.Max(decimals, 1));
        }

        /// <summary>
        /// Adds an ARC from the start to the end about the centre, turning left (anticlockwise)
        /// or right, on the layer; the colour is a colour number, empty for the layer's.
        /// </summary>
        public void WriteArcToDxf(string layer, double startX, double startY, double startZ, double endX, double endY, double endZ,
            double centreX, double centreY, double centreZ, bool left, string colour)
        {
            NLLocation centre = new NLLocation(centreX, centreY);
            NLLocation start = new NLLocation(startX, startY);
            NLLocation end = new NLLocation(endX, endY);
            double startAngle = MathAngle(centre, start);
            double endAngle = MathAngle(centre, end);
            // A DXF arc runs anticlockwise from its start angle to its end angle.
            AddEntity("ARC", layer, colour, centreX, centreY, centreZ, centre.Inverse(start),
                new KeyValuePair<int, string>(50, Number(left ? startAngle : endAngle)),
                new KeyValuePair<int, string>(51, Number(left ? endAngle : startAngle)));
        }

        /// <summary>Adds a CIRCLE about the centre on the layer; the colour is a colour number, empty for the layer's.</summary>
        public void WriteCircleToDxf(string layer, double centreX, double centreY, double centreZ, double radius, string colour)
        {
            AddEntity("CIRCLE", layer, colour, centreX, centreY, centreZ, radius);
        }

        /// <summary>Sets the colour number of the layer, or when no layer is named, of the layer last written on.</summary>
        public void SetLayerColor(int colour, string layer)
        {
            file.Layers[string.IsNullOrEmpty(layer) ? lastLayer : layer] = colour;
        }

        public void Dispose()
        {
            file = null;
        }

        private void AddEntity(string type, string layer, string colour, double x, double y, double z, double radius, params KeyValuePair<int, string>[] more)
        {
            lastLayer = string.IsNullOrEmpty(layer) ? "0" : layer;
            if (!file.Layers.ContainsKey(lastLayer))
            {
                file.Layers[lastLayer] = WhiteColour;
            }
            List<KeyValuePair<int, string>> codes = new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, type),
                new KeyValuePair<int, string>(8, lastLayer)
            };
            if (!string.IsNullOrEmpty(colour))
            {
                codes.Add(new KeyValuePair<int, string>(62, int.Parse(colour, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
            }
            codes.Add(new KeyValuePair<int, string>(10, Number(x)));
            codes.Add(new KeyValuePair<int, string>(20, Number(y)));
            codes.Add(new KeyValuePair<int, string>(30, Number(NLConstants.IsMissingValue(z) ? 0.0 : z)));
            codes.Add(new KeyValuePair<int, string>(40, Number(radius)));
            codes.AddRange(more);
            file.Entities.Add(codes.ToArray());
        }

        /// <summary>The angle in degrees anticlockwise from east, as DXF measures it, of the point about the centre.</summary>
        private static double MathAngle(NLLocation centre, NLLocation point)
        {
            double angle;
            centre.Inverse(point, out angle);
            return angle * 180.0 / Math.PI;
        }

        private string Number(double value)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
