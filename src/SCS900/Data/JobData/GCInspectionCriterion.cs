using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// An inspection criterion of a utility object, as the job file gives it: its kind, its
    /// design value (none for the design point's own elevation, position or the pipe's slope)
    /// and its tolerance.
    /// </summary>
    public class GCInspectionCriterion : IGCInspectionDesignCriterion
    {
        /// <summary>What each kind of criterion checks, and what by.</summary>
        private static readonly Dictionary<string, KeyValuePair<DesignValueTypes, DesignValueSubTypes>> kinds =
            new Dictionary<string, KeyValuePair<DesignValueTypes, DesignValueSubTypes>>
            {
                { "elevation", Pair(DesignValueTypes.Elevation, DesignValueSubTypes.GNSSHighAccuracy) },
                { "rim", Pair(DesignValueTypes.Elevation, DesignValueSubTypes.RIM_StructureType) },
                { "position", Pair(DesignValueTypes.NorthingEasting, DesignValueSubTypes.None) },
                { "slope", Pair(DesignValueTypes.Slope, DesignValueSubTypes.PIPE_SlopeTolerance) },
                { "minslope", Pair(DesignValueTypes.Slope, DesignValueSubTypes.PIPE_MinimumSlope) },
                { "orientation", Pair(DesignValueTypes.North, DesignValueSubTypes.PLOC_MinOrientationDiff) },
                { "distance", Pair(DesignValueTypes.Distance, DesignValueSubTypes.DIST_ToEntrance) },
                { "diameter", Pair(DesignValueTypes.Diameter, DesignValueSubTypes.STRUCT_Diameter) },
                { "length", Pair(DesignValueTypes.Length, DesignValueSubTypes.STRUCT_Length) },
                { "width", Pair(DesignValueTypes.Width, DesignValueSubTypes.STRUCT_Width) }
            };

        private readonly object owner;

        /// <param name="owner">The node or pipe the criterion belongs to.</param>
        /// <param name="designValue">The design value, or null for the design point's own (or the pipe's slope).</param>
        /// <param name="tolerance">The tolerance, or null for none.</param>
        public GCInspectionCriterion(object owner, string ownerName, string kind, double? designValue, double? tolerance)
        {
            if (!kinds.ContainsKey(kind))
            {
                throw new FormatException("a criterion is one of " + string.Join(", ", kinds.Keys) + ", not " + kind);
            }
            this.owner = owner;
            Kind = kind;
            DesignValue = designValue;
            Tolerance = tolerance;
            CriteriaGuid = GCUtilityObjectInfo.NameGuid("criterion " + ownerName + " " + kind);
            CriteriaQuestion = NLSmartString.FromFixedText(char.ToUpperInvariant(kind[0]) + kind.Substring(1) + " of " + ownerName + "?");
        }

        private static KeyValuePair<DesignValueTypes, DesignValueSubTypes> Pair(DesignValueTypes type, DesignValueSubTypes subType)
        {
            return new KeyValuePair<DesignValueTypes, DesignValueSubTypes>(type, subType);
        }

        public string Kind { get; private set; }

        public double? DesignValue { get; private set; }

        public double? Tolerance { get; private set; }

        public Guid CriteriaGuid { get; private set; }

        public NLSmartString CriteriaQuestion { get; private set; }

        public bool PassedInspection { get; set; }

        public DesignValue? ComputePropertyValue(NLLocation designPoint)
        {
            KeyValuePair<DesignValueTypes, DesignValueSubTypes> kind = kinds[Kind];
            double value;
            if (DesignValue.HasValue)
            {
                value = DesignValue.Value;
            }
            else if (kind.Key == DesignValueTypes.Elevation)
            {
                value = designPoint.z;
            }
            else if (kind.Key == DesignValueTypes.Slope && owner is IGCUtilityLinePolyline)
            {
                value = ((IGCUtilityLinePolyline)owner).Slope;
            }
            else
            {
                value = 0.0;
            }
            if (NLConstants.IsMissingValue(value))
            {
                return null;
            }
            if (kind.Key == DesignValueTypes.North)
            {
                // The job file gives an orientation as a grid azimuth.
                value = NLMath.GridAzimuth(value);
            }
            Framework.Data.DesignValue result = new Framework.Data.DesignValue(kind.Key, kind.Value, value, Tolerance);
            if (kind.Key == DesignValueTypes.NorthingEasting)
            {
                result.AsNorthingEasting = new DesignValueNorthingEasting(designPoint.y, designPoint.x);
            }
            return result;
        }

        /// <summary>
        /// A low-accuracy GNSS elevation cannot be checked; a rod and gun shot stands on a pipe's
        /// crown, a pipe's diameter above the invert that the design gives.
        /// </summary>
        public double? AdjustElevation(DesignValue designValue, DesignValueSubTypes measuringMethod, double? measuredElevation)
        {
            if (!measuredElevation.HasValue || measuringMethod == DesignValueSubTypes.GNSSLowAccuracy)
            {
                return null;
            }
            GCUtilityPipe pipe = owner as GCUtilityPipe;
            if (measuringMethod == DesignValueSubTypes.RodAndGun && pipe != null && !NLConstants.IsMissingValue(pipe.Diameter))
            {
                return measuredElevation.Value - pipe.Diameter;
            }
            return measuredElevation;
        }
    }
}
