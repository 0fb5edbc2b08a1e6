/*
 * Builds the report row for one inspection check: the design criterion is evaluated once at the
 * design point, and its result decides the labels, the formatted design, tolerance and measured
 * values, and whether the measurement is in tolerance. The stored DesignValue drives every display
 * and tolerance property. A switch on its DesignValueType picks a per-type helper, and that helper
 * reads the matching measurement from the check report data model. The static formatting overloads
 * turn numbers into display strings. The tolerance helpers reduce to one interval test for
 * distances and one angle test for bearings.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using System;

namespace Brimeto.SCS900.DataModel
{
  internal class GCCheckReportCriterion : ICheckReportCriterion
  {
    private CheckReportDataModel checkReportDataModel;
    private IGCInspectionDesignCriterion inspectionCriterion;
    /// <summary>
    /// Null when the criterion gives no value at the design point; the display properties other
    /// than DisplayQuestion then return null, and ToleranceState returns null.
    /// </summary>
    private DesignValue? targetDesignValue;
    private NLSmartString displayDesignValueLabel;
    private NLSmartString displayMeasuredValueLabel;
    /// <summary>
    /// Set only for NorthingEasting values, where the row reports a horizontal offset against a
    /// tolerance instead of a design figure.
    /// </summary>
    private bool displayDesignToleranceOnly;

    public CheckReportDataModel CheckReportDataModel
    {
      get
      {
        return this.checkReportDataModel;
      }
      private set
      {
        this.checkReportDataModel = value;
      }
    }

    public IGCInspectionDesignCriterion DesignCriterion
    {
      get
      {
        return this.inspectionCriterion;
      }
      private set
      {
        this.inspectionCriterion = value;
      }
    }

    public DesignValue? ActualDesignValue
    {
      get
      {
        return this.targetDesignValue;
      }
      private set
      {
        this.targetDesignValue = value;
      }
    }

    public NLSmartString DisplayDesignValueLabel
    {
      get
      {
        return this.displayDesignValueLabel;
      }
      private set
      {
        this.displayDesignValueLabel = value;
      }
    }

    public NLSmartString DisplayMeasuredValueLabel
    {
      get
      {
        return this.displayMeasuredValueLabel;
      }
      private set
      {
        this.displayMeasuredValueLabel = value;
      }
    }

    public bool DisplayDesignToleranceOnly
    {
      get
      {
        return this.displayDesignToleranceOnly;
      }
      private set
      {
        this.displayDesignToleranceOnly = value;
      }
    }

    /// <summary>
    /// Tells callers whether a change to the listed measured axes can alter this row's result.
    /// NorthingEasting reacts to either X or Y, so X alone counts. Elevation and Slope need the Z
    /// bit. Every other type, and a row with no design value, returns false.
    /// </summary>
    public bool IsAffectedByMeasurementChange(MeasureChangeFlags flags)
    {
      DesignValueTypes desValType;
      if (this.ActualDesignValue.HasValue)
      {
        desValType = this.ActualDesignValue.Value.DesignValueType;
        switch (desValType)
        {
          case DesignValueTypes.NorthingEasting:
            return (flags & (MeasureChangeFlags.X | MeasureChangeFlags.Y)) != 0;
          case DesignValueTypes.Elevation:
          case DesignValueTypes.Slope:
            return (flags & MeasureChangeFlags.Z) == MeasureChangeFlags.Z;
        }
      }
      return false;
    }

    /// <summary>
    /// Exposes the concrete model through the interface so that generic report code can reach it.
    /// </summary>
    ICheckReportDataModel ICheckReportCriterion.DataModel
    {
      get
      {
        return this.CheckReportDataModel;
      }
    }

    private GCCheckReportCriterion(
      CheckReportDataModel checkReportDataModel,
      IGCInspectionDesignCriterion designCriterion)
    {
      this.CheckReportDataModel = checkReportDataModel;
      this.DesignCriterion = designCriterion;
      // The design value is computed once here from DesignPointLocation. Later changes to the
      // model are not re-evaluated, and each property below reads this cached result.
      this.ActualDesignValue = this.DesignCriterion.ComputePropertyValue(this.CheckReportDataModel.DesignPointLocation);
      // A NorthingEasting target is the design point itself, so the row shows the horizontal
      // tolerance and the measured horizontal distance instead of a design value and a measured
      // value.
      if (this.ActualDesignValue.HasValue && this.ActualDesignValue.Value.DesignValueType == DesignValueTypes.NorthingEasting)
      {
        this.DisplayDesignToleranceOnly = true;
        this.DisplayDesignValueLabel = SCS900Strings.Lbl_HDTolerance;
        this.DisplayMeasuredValueLabel = SCS900Strings.Lbl_MeasuredHD;
      }
      else
      {
        this.DisplayDesignValueLabel = SCS900Strings.Lbl_DesignValue;
        this.DisplayMeasuredValueLabel = SCS900Strings.Lbl_MeasuredValue;
      }
    }

    internal static GCCheckReportCriterion Create(
      CheckReportDataModel checkReportDataModel,
      IGCInspectionDesignCriterion designCriterion)
    {
      return new GCCheckReportCriterion(checkReportDataModel, designCriterion);
    }

    /// <summary>
    /// Only checks presence. A zero or negative tolerance still counts, and a negative one is made
    /// positive by ComputeToleranceStateForDistance.
    /// </summary>
    private bool IsDesignToleranceValid(double? designTol)
    {
      return designTol.HasValue;
    }

    /// <summary>
    /// Tests whether the measured value lies in the closed interval of the design value plus or
    /// minus the tolerance. For example, design 100.00 with tolerance -0.05 becomes 0.05, giving a
    /// range of 99.95 to 100.05. A measurement of 100.03 is InTolerance and 100.06 is
    /// OutOfTolerance. A measurement holding the missing-value sentinel yields null instead of a
    /// verdict. Elevation, slope and horizontal-offset checks reuse this too.
    /// </summary>
    private CheckToleranceStates? ComputeToleranceStateForDistance(
      double designDistance,
      double toldistance,
      double measuredDistance)
    {
      if (!Brimeto.Notelib.NLConstants.IsMissingValue(measuredDistance))
      {
        toldistance = Math.Abs(toldistance);
        if (measuredDistance < designDistance - toldistance)
          return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
        if (measuredDistance > designDistance + toldistance)
          return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
        return new CheckToleranceStates?(CheckToleranceStates.InTolerance);
      }
      return new CheckToleranceStates?();
    }

    /// <summary>
    /// Leaves the angle comparison within the tolerance to NLMath.IsSameAngle. A missing measured
    /// orientation gives null instead of OutOfTolerance.
    /// </summary>
    public CheckToleranceStates? ComputeToleranceStateForOrientation(
      double designOrientation,
      double tolOrientation,
      double measuredOrientation)
    {
      if (!Brimeto.Notelib.NLConstants.IsMissingValue(measuredOrientation))
      {
        if (Brimeto.Notelib.NLMath.IsSameAngle(designOrientation, measuredOrientation, tolOrientation))
          return new CheckToleranceStates?(CheckToleranceStates.InTolerance);
        return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
      }
      return new CheckToleranceStates?();
    }

    /// <summary>
    /// Formats a whole design value. The numeric types go through the overload below as
    /// non-tolerance values. NorthingEasting formats each coordinate with its own formatter and
    /// joins them through the NE format label. Any other type throws.
    /// </summary>
    internal static NLSmartString GetDisplayStringDesignValue(DesignValue designValue)
    {
      switch (designValue.DesignValueType)
      {
        case DesignValueTypes.Color:
          return Formatters.ColorToDisplayString(designValue.AsColor);
        case DesignValueTypes.Elevation:
        case DesignValueTypes.North:
        case DesignValueTypes.Distance:
        case DesignValueTypes.Slope:
        case DesignValueTypes.Diameter:
        case DesignValueTypes.Length:
        case DesignValueTypes.Width:
          return GCCheckReportCriterion.GetDisplayStringDesignValue(designValue.DesignValueType, designValue.AsDouble, false);
        case DesignValueTypes.NorthingEasting:
          DesignValueNorthingEasting northingEasting = designValue.AsNorthingEasting;
          NLSmartString northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).ToString(northingEasting.Northing, false, false);
          NLSmartString easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).ToString(northingEasting.Easting, false, false);
          return SCS900Strings.Lbl_NE_ValueFormat(northing, easting);
        case DesignValueTypes.LocationDescription:
          return NLSmartString.FromFixedText(designValue.AsString);
        default:
          throw new ArgumentOutOfRangeException("Unknown design value type " + designValue.DesignValueType.ToString());
      }
    }

    /// <summary>
    /// When isTolerance is set, North, Elevation and the distance-like types switch to tolerance
    /// formatters. Slope always uses the 1:N slope format, whether or not the value is a tolerance.
    /// Color, LocationDescription and any unlisted type reach the default branch and throw.
    /// </summary>
    internal static NLSmartString GetDisplayStringDesignValue(DesignValueTypes designValType, double value, bool isTolerance)
    {
      switch (designValType)
      {
        case DesignValueTypes.North:
          if (isTolerance)
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.OrientationTolerance).ToString(value, false, true);
          return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DegMinSecOrientationCorrected).ToString(value, false, true);
        case DesignValueTypes.Elevation:
          return Formatters.Instance.GetDoubleFormatter(isTolerance ? DoubleFormatTypes.DistanceTolerance : DoubleFormatTypes.ElevationCorrectedDisplay).ToString(value, false, true);
        case DesignValueTypes.Slope:
          return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SlopeAs1ToN).ToString(value, false, true);
        case DesignValueTypes.Distance:
        case DesignValueTypes.NorthingEasting:
        case DesignValueTypes.Diameter:
        case DesignValueTypes.Length:
        case DesignValueTypes.Width:
          return Formatters.Instance.GetDoubleFormatter(isTolerance ? DoubleFormatTypes.DistanceTolerance : DoubleFormatTypes.DistanceCorrectedDisplay).ToString(value, false, true);
        default:
          throw new ArgumentOutOfRangeException("Unknown design value Type ");
      }
    }

    public bool IsUsingLowAccuracyGPS
    {
      get
      {
        return this.CheckReportDataModel.UsingLowAccuracyGNSS;
      }
    }

    /// <summary>
    /// True only for a LocationDescription value whose subtype marks the elevation or
    /// horizontal-distance check as not supported.
    /// </summary>
    public bool WasDesignValueNotSupported
    {
      get
      {
        if (this.ActualDesignValue.HasValue && this.ActualDesignValue.Value.DesignValueType == DesignValueTypes.LocationDescription)
          return this.ActualDesignValue.Value.DesignValueSubType == DesignValueSubTypes.ELEVHD_NotSupported;
        return false;
      }
    }

    public NLSmartString DisplayQuestion
    {
      get
      {
        return this.DesignCriterion.CriteriaQuestion;
      }
    }

    public NLSmartString DisplayDesignValue
    {
      get
      {
        if (!this.ActualDesignValue.HasValue)
          return null;
        // The NorthingEasting target is the design point, so its design value is shown as a zero
        // distance. The tolerance row then carries the real limit.
        if (this.ActualDesignValue.Value.DesignValueType == DesignValueTypes.NorthingEasting)
          return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Distance, 0.0, false);
        return GCCheckReportCriterion.GetDisplayStringDesignValue(this.ActualDesignValue.Value);
      }
    }

    public NLSmartString DisplayTolerance
    {
      get
      {
        // Null when there is no design value or no tolerance. Otherwise the type's tolerance
        // formatter is used, so a tolerance on a type that the second overload does not handle
        // would throw.
        if (!this.ActualDesignValue.HasValue || !this.ActualDesignValue.Value.Tolerance.HasValue)
          return null;
        DesignValueTypes designValueType = this.ActualDesignValue.Value.DesignValueType;
        double? tolerance = this.ActualDesignValue.Value.Tolerance;
        return GCCheckReportCriterion.GetDisplayStringDesignValue(designValueType, tolerance.Value, true);
      }
    }

    /// <summary>
    /// Picks the measurement that matches the design type. Each helper returns null when the
    /// subtype or the measurement does not apply. NorthingEasting and Elevation return the N/A
    /// string instead when no usable measurement exists.
    /// </summary>
    public NLSmartString DisplayMeasuredValue
    {
      get
      {
        if (!this.ActualDesignValue.HasValue)
          return null;
        switch (this.ActualDesignValue.Value.DesignValueType)
        {
          case DesignValueTypes.NorthingEasting:
            return this.GetMeasuredValueForNorthingEasting(this.ActualDesignValue.Value);
          case DesignValueTypes.Slope:
            return this.GetMeasuredValueForPipeSlope(this.ActualDesignValue.Value);
          case DesignValueTypes.Elevation:
            return this.GetMeasuredValueForElevation(this.ActualDesignValue.Value);
          case DesignValueTypes.North:
            return this.GetMeasuredValueForOrientation(this.ActualDesignValue.Value);
          case DesignValueTypes.Distance:
            return this.GetMeasuredValueForDistance(this.ActualDesignValue.Value);
          case DesignValueTypes.Diameter:
            return this.GetMeasuredValueForPipeDiameter(this.ActualDesignValue.Value);
          case DesignValueTypes.Length:
            return this.GetMeasuredValueForLength(this.ActualDesignValue.Value);
          case DesignValueTypes.Width:
            return this.GetMeasuredValueForWidth(this.ActualDesignValue.Value);
          default:
            return null;
        }
      }
    }

    private NLSmartString GetMeasuredValueForLength(
      DesignValue currentLookAheadDesignValue)
    {
      // Only the STRUCT_Length subtype has a measured length to show.
      if (this.ActualDesignValue.Value.DesignValueSubType != DesignValueSubTypes.STRUCT_Length || !this.CheckReportDataModel.MeasuredLength.HasValue)
        return null;
      return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Length, this.CheckReportDataModel.MeasuredLength.Value, false);
    }

    private NLSmartString GetMeasuredValueForWidth(
      DesignValue currentLookAheadDesignValue)
    {
      if (this.ActualDesignValue.Value.DesignValueSubType != DesignValueSubTypes.STRUCT_Width || !this.CheckReportDataModel.MeasuredWidth.HasValue)
        return null;
      return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Width, this.CheckReportDataModel.MeasuredWidth.Value, false);
    }

    private NLSmartString GetMeasuredValueForDistance(
      DesignValue currentDesignLookAheadValue)
    {
      // Only the DIST_ToEntrance subtype is backed by a measurement.
      if (this.ActualDesignValue.Value.DesignValueSubType != DesignValueSubTypes.DIST_ToEntrance)
        return null;
      if (this.CheckReportDataModel.MeasuredDistanceToEntrance.HasValue)
        return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Distance, this.CheckReportDataModel.MeasuredDistanceToEntrance.Value, false);
      return null;
    }

    private NLSmartString GetMeasuredValueForNorthingEasting(
      DesignValue currentDesignLookAheadValue)
    {
      Brimeto.SCS900.DataModel.CheckMeasurement checkMeasurement = this.CheckReportDataModel.MeasuredLocation;
      // A missing measurement or an invalid location shows N/A, not a blank.
      if (checkMeasurement == null || !this.CheckReportDataModel.MeasuredLocation.Location.IsValid())
        return SCS900Strings.Value_N_A;
      // The distance from the design point to the measured location, which matches the zero design
      // value and the horizontal tolerance shown for this type.
      double measuredDistance = this.CheckReportDataModel.DesignPointLocation.Inverse(this.CheckReportDataModel.MeasuredLocation.Location);
      return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Distance, measuredDistance, false);
    }

    private NLSmartString GetMeasuredValueForPipeSlope(
      DesignValue currentDesignLookAheadValue)
    {
      // With low-accuracy GNSS no slope is shown. A slope equal to the missing-value sentinel
      // shows the missing-value string instead of a formatted number.
      if (!this.CheckReportDataModel.PipeMeasuredSlope.HasValue || this.CheckReportDataModel.UsingLowAccuracyGNSS)
        return null;
      if (this.CheckReportDataModel.PipeMeasuredSlope.Value == NLConstants.NL_MISSING_DOUBLE)
        return Brimeto.Notelib.NLConstants.NL_MISSING_SMARTSTRING;
      return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Slope, this.CheckReportDataModel.PipeMeasuredSlope.Value, false);
    }

    /// <summary>
    /// Returns the measured height corrected for how it was measured. The measurement type is
    /// mapped to a subtype and passed to the criterion's AdjustElevation. Measurement types other
    /// than the three listed return the raw z without any adjustment. If the row has no design
    /// value, only a high-accuracy GNSS height is returned as is, and rod-and-gun and low-accuracy
    /// heights give null.
    /// </summary>
    private double? GetMeasuredElevation()
    {
      Brimeto.SCS900.DataModel.CheckMeasurement checkMeasurement = this.CheckReportDataModel.MeasuredLocation;
      // Needs only a valid vertical component. Horizontal validity is not checked for elevation.
      if (checkMeasurement == null || !this.CheckReportDataModel.MeasuredLocation.Location.IsVerticalValid())
        return new double?();
      double z = this.CheckReportDataModel.MeasuredLocation.Location.z;
      CheckMeasurementType checkMeasurementType = this.CheckReportDataModel.MeasuredLocation.MeasurementType;
      DesignValueSubTypes subType;
      switch (checkMeasurementType)
      {
        case CheckMeasurementType.RodAndGunRecorded:
          subType = DesignValueSubTypes.RodAndGun;
          break;
        case CheckMeasurementType.GNSSRecorded:
          subType = DesignValueSubTypes.GNSSHighAccuracy;
          break;
        case CheckMeasurementType.GNSS3715:
          subType = DesignValueSubTypes.GNSSLowAccuracy;
          break;
        default:
          return new double?(z);
      }
      DesignValue? actualDesignValue = this.ActualDesignValue;
      if (!actualDesignValue.HasValue)
      {
        if (subType == DesignValueSubTypes.GNSSHighAccuracy)
          return new double?(z);
        return new double?();
      }
      return this.DesignCriterion.AdjustElevation(actualDesignValue.Value, subType, new double?(z));
    }

    private NLSmartString GetMeasuredValueForOrientation(
      DesignValue currentDesignLookAheadValue)
    {
      DesignValueSubTypes designValueSubType = this.ActualDesignValue.Value.DesignValueSubType;
      double? measuredOrientation;
      // PLOC_MinOrientationDiff shows the bearing to the entrance, PLOC_OrientationTolerance shows
      // the measured orientation, and any other subtype shows nothing. Only the first of these is
      // graded by ToleranceState.
      if (designValueSubType != DesignValueSubTypes.PLOC_MinOrientationDiff)
      {
        if (designValueSubType != DesignValueSubTypes.PLOC_OrientationTolerance)
          return null;
        measuredOrientation = this.CheckReportDataModel.MeasuredOrientation;
      }
      else
        measuredOrientation = this.CheckReportDataModel.MeasuredBearingToEntrance;
      if (measuredOrientation.HasValue)
        return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.North, measuredOrientation.Value, false);
      return null;
    }

    private NLSmartString GetMeasuredValueForPipeDiameter(
      DesignValue currentDesignLookAheadValue)
    {
      if (this.ActualDesignValue.Value.DesignValueSubType != DesignValueSubTypes.STRUCT_Diameter || !this.CheckReportDataModel.MeasuredDiameter.HasValue)
        return null;
      return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Diameter, this.CheckReportDataModel.MeasuredDiameter.Value, false);
    }

    private NLSmartString GetMeasuredValueForElevation(
      DesignValue currentDesignLookAheadValue)
    {
      double? measuredElevation;
      // A rim structure check uses the separately recorded rim elevation. All other subtypes use
      // the measured point height after adjustment.
      if (this.ActualDesignValue.Value.DesignValueSubType == DesignValueSubTypes.RIM_StructureType)
        measuredElevation = this.CheckReportDataModel.RimElevation;
      else
        measuredElevation = this.GetMeasuredElevation();
      if (measuredElevation.HasValue)
        return GCCheckReportCriterion.GetDisplayStringDesignValue(DesignValueTypes.Elevation, measuredElevation.Value, false);
      return SCS900Strings.Value_N_A;
    }

    /// <summary>
    /// Null means no verdict: there is no design value, no tolerance, no applicable subtype, or the
    /// type is not graded here, as with Diameter, Length and Width.
    /// </summary>
    public CheckToleranceStates? ToleranceState
    {
      get
      {
        if (!this.ActualDesignValue.HasValue)
          return new CheckToleranceStates?();
        switch (this.ActualDesignValue.Value.DesignValueType)
        {
          case DesignValueTypes.Elevation:
            return this.GetToleranceForElevationValue(this.ActualDesignValue.Value);
          case DesignValueTypes.North:
            return this.GetToleranceForOrientationValue(this.ActualDesignValue.Value);
          case DesignValueTypes.Distance:
            return this.GetToleranceForDistanceValue(this.ActualDesignValue.Value);
          case DesignValueTypes.NorthingEasting:
            return this.GetToleranceForNorthingEastingValue(this.ActualDesignValue.Value);
          case DesignValueTypes.Slope:
            return this.GetToleranceForPipeSlopeValue(this.ActualDesignValue.Value);
          default:
            return new CheckToleranceStates?();
        }
      }
    }

    private CheckToleranceStates? GetToleranceForNorthingEastingValue(
      DesignValue currentLookAheadDesignValue)
    {
      Brimeto.SCS900.DataModel.CheckMeasurement checkMeasurement = this.CheckReportDataModel.MeasuredLocation;
      // A missing or invalid location fails the check outright, and this happens before the
      // tolerance is even looked at.
      if (checkMeasurement == null || !this.CheckReportDataModel.MeasuredLocation.Location.IsValid())
        return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
      if (!this.IsDesignToleranceValid(currentLookAheadDesignValue.Tolerance))
        return new CheckToleranceStates?();
      double measuredDistance = this.CheckReportDataModel.DesignPointLocation.Inverse(this.CheckReportDataModel.MeasuredLocation.Location);
      if (Brimeto.Notelib.NLConstants.IsMissingValue(measuredDistance))
        return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
      // Design distance 0 turns the interval test into an offset test. For example, with a
      // tolerance of 0.10, a measured offset of 0.08 lies in the range -0.10 to 0.10 and is
      // InTolerance.
      return this.ComputeToleranceStateForDistance(0.0, currentLookAheadDesignValue.Tolerance.Value, measuredDistance);
    }

    private CheckToleranceStates? GetToleranceForDistanceValue(
      DesignValue currentLookAheadDesignValue)
    {
      if (!this.ActualDesignValue.HasValue || !this.IsDesignToleranceValid(currentLookAheadDesignValue.Tolerance))
        return new CheckToleranceStates?();
      if (this.ActualDesignValue.Value.DesignValueSubType != DesignValueSubTypes.DIST_ToEntrance)
        return new CheckToleranceStates?();
      // When the subtype applies but no distance was measured, the check counts as failed instead
      // of ungraded.
      if (!this.CheckReportDataModel.MeasuredDistanceToEntrance.HasValue)
        return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
      return this.ComputeToleranceStateForDistance(this.ActualDesignValue.Value.AsDouble, this.ActualDesignValue.Value.Tolerance.Value, this.CheckReportDataModel.MeasuredDistanceToEntrance.Value);
    }

    private CheckToleranceStates? GetToleranceForPipeSlopeValue(
      DesignValue currentLookAheadDesignValue)
    {
      // Any missing or sentinel measured slope gives no verdict, unlike distance and location,
      // where a missing measurement fails.
      if (!this.ActualDesignValue.HasValue || this.ActualDesignValue.Value.DesignValueSubType == DesignValueSubTypes.None)
        return new CheckToleranceStates?();
      double? pipeMeasuredSlope = this.CheckReportDataModel.PipeMeasuredSlope;
      if (!pipeMeasuredSlope.HasValue)
        return new CheckToleranceStates?();
      pipeMeasuredSlope = this.CheckReportDataModel.PipeMeasuredSlope;
      double currentLookAheadSlopeMeasured = pipeMeasuredSlope.Value;
      if (currentLookAheadSlopeMeasured == NLConstants.NL_MISSING_DOUBLE)
        return new CheckToleranceStates?();
      double designSlope = currentLookAheadDesignValue.AsDouble;
      switch (currentLookAheadDesignValue.DesignValueSubType)
      {
        case DesignValueSubTypes.PIPE_SlopeTolerance:
          if (!this.IsDesignToleranceValid(currentLookAheadDesignValue.Tolerance))
            return new CheckToleranceStates?();
          return this.ComputeToleranceStateForDistance(currentLookAheadDesignValue.AsDouble, currentLookAheadDesignValue.Tolerance.Value, currentLookAheadSlopeMeasured);
        // The minimum-slope test depends on the sign of the design slope. For example, with a
        // design slope of -0.02, a measured -0.025 is steeper and InTolerance, while -0.01 is
        // OutOfTolerance. For a positive design the measured slope must be at least the design
        // slope. A design slope of exactly 0 falls through to null.
        case DesignValueSubTypes.PIPE_MinimumSlope:
          if (designSlope < 0.0)
            return new CheckToleranceStates?(currentLookAheadSlopeMeasured <= currentLookAheadDesignValue.AsDouble ? CheckToleranceStates.InTolerance : CheckToleranceStates.OutOfTolerance);
          if (designSlope > 0.0)
            return new CheckToleranceStates?(currentLookAheadSlopeMeasured >= currentLookAheadDesignValue.AsDouble ? CheckToleranceStates.InTolerance : CheckToleranceStates.OutOfTolerance);
          break;
      }
      return new CheckToleranceStates?();
    }

    private CheckToleranceStates? GetToleranceForElevationValue(
      DesignValue currentLookAheadDesignValue)
    {
      if (!this.ActualDesignValue.HasValue || this.ActualDesignValue.Value.DesignValueSubType == DesignValueSubTypes.None)
        return new CheckToleranceStates?();
      double? measuredElevation;
      // Any subtype other than None, the three measurement subtypes and the rim subtype throws
      // here.
      switch (this.ActualDesignValue.Value.DesignValueSubType)
      {
        case DesignValueSubTypes.GNSSHighAccuracy:
        case DesignValueSubTypes.RodAndGun:
        case DesignValueSubTypes.GNSSLowAccuracy:
          // For point measurements, a missing or vertically invalid location fails at once, before
          // the tolerance is checked. A null adjusted elevation, however, only yields no verdict.
          if (this.CheckReportDataModel.MeasuredLocation == null || !this.CheckReportDataModel.MeasuredLocation.Location.IsVerticalValid())
            return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
          measuredElevation = this.GetMeasuredElevation();
          break;
        case DesignValueSubTypes.RIM_StructureType:
          measuredElevation = this.CheckReportDataModel.RimElevation;
          break;
        default:
          throw new ArgumentOutOfRangeException("Unknown design value sub type");
      }
      if (!this.IsDesignToleranceValid(currentLookAheadDesignValue.Tolerance))
        return new CheckToleranceStates?();
      if (!measuredElevation.HasValue)
        return new CheckToleranceStates?();
      return this.ComputeToleranceStateForDistance(currentLookAheadDesignValue.AsDouble, currentLookAheadDesignValue.Tolerance.Value, measuredElevation.Value);
    }

    private CheckToleranceStates? GetToleranceForOrientationValue(
      DesignValue currentLookAheadDesignValue)
    {
      if (!this.ActualDesignValue.HasValue || !this.IsDesignToleranceValid(currentLookAheadDesignValue.Tolerance))
        return new CheckToleranceStates?();
      // Only the minimum-orientation-difference subtype is graded. PLOC_OrientationTolerance is
      // displayed but gets no verdict here.
      if (this.ActualDesignValue.Value.DesignValueSubType != DesignValueSubTypes.PLOC_MinOrientationDiff)
        return new CheckToleranceStates?();
      double? measuredBearing = this.CheckReportDataModel.MeasuredBearingToEntrance;
      // A missing bearing to the entrance fails the check.
      if (!measuredBearing.HasValue)
        return new CheckToleranceStates?(CheckToleranceStates.OutOfTolerance);
      double designOrientation = this.ActualDesignValue.Value.AsDouble;
      return this.ComputeToleranceStateForOrientation(designOrientation, this.ActualDesignValue.Value.Tolerance.Value, measuredBearing.Value);
    }

    /// <summary>
    /// Returns null, so this criterion supplies no extra bottom controls.
    /// </summary>
    public IGCUIControl[] GetBottomControls(IGCUIFactory uiFactory)
    {
      return null;
    }

    /// <summary>
    /// Falls back to the elevation formatter when there is no design value. It handles only
    /// Elevation and Distance and throws for any other type.
    /// </summary>
    private IDoubleFormatter GetDesignValueFormatter()
    {
      if (!this.ActualDesignValue.HasValue)
        return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ElevationCorrectedDisplay);
      switch (this.ActualDesignValue.Value.DesignValueType)
      {
        case DesignValueTypes.Elevation:
          return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ElevationCorrectedDisplay);
        case DesignValueTypes.Distance:
          return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DistanceCorrectedDisplay);
        default:
          throw new ArgumentOutOfRangeException("Unknown design value type");
      }
    }
  }
}
