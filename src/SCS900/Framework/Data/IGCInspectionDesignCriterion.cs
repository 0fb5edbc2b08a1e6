using System;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// One thing an inspection checks on a utility object: a design value with its tolerance.
    /// </summary>
    public interface IGCInspectionDesignCriterion
    {
        Guid CriteriaGuid { get; }

        NLSmartString CriteriaQuestion { get; }

        /// <summary>Whether the last inspection met the criterion.</summary>
        bool PassedInspection { get; set; }

        /// <summary>The design value and tolerance at the design point; null when there is none.</summary>
        DesignValue? ComputePropertyValue(NLLocation designPoint);

        /// <summary>The measured elevation as the criterion's design compares it, for the way it was measured; null when it cannot be.</summary>
        double? AdjustElevation(DesignValue designValue, DesignValueSubTypes measuringMethod, double? measuredElevation);
    }
}
