/*
 * Computes a check location by applying station, inward and vertical offsets to a fixed original
 * location. Each offset setter recomputes Location at once, and the constructor runs the same
 * computation with every offset still at zero. The horizontal shift applies only when both a
 * tangent angle and a side are known and at least one horizontal offset is nonzero. The vertical
 * offset applies only when the original location has a valid vertical.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public class CheckMeasurement
    {
        /// <summary>
        /// The offsets start at 0, so after construction Location has the same coordinates as
        /// OriginalLocation.
        /// </summary>
        private double _StationOffset;
        private double _InwardOffset;
        private double _VerticalOffset;
        private NLLocation _OriginalLocation;
        private NLLocation _Location;
        private CheckMeasurementType _MeasurementType;
        private double? _TangentAngle;
        private NLMath.SideType? _SideOfLine;

        public NLLocation OriginalLocation
        {
            get
            {
                return _OriginalLocation;
            }
            private set
            {
                _OriginalLocation = value;
            }
        }

        public NLLocation Location
        {
            get
            {
                return _Location;
            }
            private set
            {
                _Location = value;
            }
        }

        public CheckMeasurementType MeasurementType
        {
            get
            {
                return _MeasurementType;
            }
            private set
            {
                _MeasurementType = value;
            }
        }

        public double? TangentAngle
        {
            get
            {
                return _TangentAngle;
            }
            private set
            {
                _TangentAngle = value;
            }
        }

        public NLMath.SideType? SideOfLine
        {
            get
            {
                return _SideOfLine;
            }
            private set
            {
                _SideOfLine = value;
            }
        }

        public double StationOffset
        {
            get
            {
                return _StationOffset;
            }
            set
            {
                _StationOffset = value;
                // The recompute always starts from OriginalLocation, so setting an offset twice
                // replaces the earlier value instead of adding to it.
                OffSetChanged();
            }
        }

        public double InwardOffset
        {
            get
            {
                return _InwardOffset;
            }
            set
            {
                _InwardOffset = value;
                OffSetChanged();
            }
        }

        public double VerticalOffset
        {
            get
            {
                return _VerticalOffset;
            }
            set
            {
                _VerticalOffset = value;
                OffSetChanged();
            }
        }

        public CheckMeasurement(NLLocation location, CheckMeasurementType type, double? tangentAngle, NLMath.SideType? sideOfLine)
        {
            OriginalLocation = location;
            TangentAngle = tangentAngle;
            MeasurementType = type;
            SideOfLine = sideOfLine;
            // This must come after the three assignments above, because OffSetChanged reads all of
            // them.
            OffSetChanged();
        }

        private void OffSetChanged()
        {
            NLLocation l = OriginalLocation;

            double? tangentAngle = TangentAngle;
            NLMath.SideType? sideOfLine = SideOfLine;
            if (tangentAngle.HasValue && sideOfLine.HasValue && (StationOffset != 0.0 || InwardOffset != 0.0))
            {
                // The direction is the tangent turned by π/2 and wrapped by Mod2PI; a tangent of 0
                // gives π/2.
                double angle = NLMath.Mod2PI(TangentAngle.Value + Math.PI / 2);
                // On the right side the inward value is negated: an InwardOffset of 0.5 becomes an
                // out distance of -0.5, and on the left it stays 0.5.
                double outOffset = (SideOfLine.Value == NLMath.SideType.Right) ? -InwardOffset : InwardOffset;
                // StationOffset goes in as the down distance and the signed inward value as the
                // out distance.
                l = NLMath.ComputeLocationFromDownAndOut(l, angle, StationOffset, outOffset);
            }
            // If the original has no valid vertical, VerticalOffset is ignored and l keeps its z
            // unchanged.
            if (OriginalLocation.IsVerticalValid())
            {
                // Example: an original z of 100.0 with a VerticalOffset of 0.25 gives 100.25.
                Location = new NLLocation(l.x, l.y, OriginalLocation.z + VerticalOffset);
                return;
            }
            Location = l;
        }
    }
}
