/*
 * Holds the state of a single check measurement against a named design point, and turns inspection
 * criteria into display text. Assigning the measured location, or changing one of its offsets,
 * raises a change event whose flags say which coordinate axes moved. Criterion text is built by
 * having a factory create a report criterion that refers back to this model, then appending its
 * design requirement, measured value and tolerance verdict to the criterion's question. The
 * low-accuracy GNSS flag, fixed at construction, replaces the tolerance verdict with a warning.
 */
using System;
using System.Runtime.CompilerServices;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    //---------------------------------------------------------
    public class CheckReportDataModel : ICheckReportDataModel
    {
        /// <summary>
        /// Stays null until the first assignment, so the setter has to handle a missing previous
        /// location.
        /// </summary>
        CheckMeasurement mMeasuredLocation;

        /// <summary>
        /// Backing delegate for the event, so that its add and remove accessors can be written out.
        /// </summary>
        Action<MeasureChangeFlags> mMeasuredLocationChanged;
        //---------------------
        public CheckMeasurement MeasuredLocation
        {
            get { return mMeasuredLocation; }
            set
            {
                // With no previous measurement, the new location is compared against the invalid
                // location, which gives the first assignment its change flags.
                NLLocation prevLoc = (mMeasuredLocation == null)
                                           ? NLLocation.GetInvalidLoc()
                                           : mMeasuredLocation.Location;
                NLLocation newLoc = value.Location;

                // The field is replaced before the event fires, so handlers already read the new
                // measurement.
                mMeasuredLocation = value;

                // X and Y form an if/else pair, so at most one of them is set, while Z is tested
                // on its own. For example, a move from (1,2,3) to (5,6,3) yields only X, and a
                // move from (1,2,3) to (1,6,4) yields Y and Z.
                MeasureChangeFlags flags = 0;
                if (prevLoc.x != newLoc.x)
                    flags |= MeasureChangeFlags.X;
                else if (prevLoc.y != newLoc.y)
                    flags |= MeasureChangeFlags.Y;
                if (prevLoc.z != newLoc.z)
                    flags |= MeasureChangeFlags.Z;

                // Fires even when no axis differs, in which case the flags are zero.
                FireLocationChanged(flags);
            }
        }

        //---------------------
        public event Action<MeasureChangeFlags> MeasuredLocationChanged
        {
            // Synchronized locks on this instance, so concurrent subscriptions do not lose a
            // delegate during the combine.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { mMeasuredLocationChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { mMeasuredLocationChanged -= value; }
        }

        //---------------------
        void FireLocationChanged(MeasureChangeFlags flags)
        {
            // Raising the event with no subscribers does nothing.
            if (mMeasuredLocationChanged != null)
                mMeasuredLocationChanged(flags);
        }

        //---------------------
        public double MeasurementStationOffset
        {
            get { return MeasuredLocation.StationOffset; }
            set
            {
                // The offset is written straight into the current measurement object, and the
                // change is reported as an X change.
                MeasuredLocation.StationOffset = value;
                FireLocationChanged(MeasureChangeFlags.X);
            }
        }

        //---------------------
        public double MeasurementInwardOffset
        {
            get { return MeasuredLocation.InwardOffset; }
            set
            {
                // An inward offset is also reported under the X flag, the same as the station
                // offset.
                MeasuredLocation.InwardOffset = value;
                FireLocationChanged(MeasureChangeFlags.X);
            }
        }

        //---------------------
        public double MeasurementElevationOffset
        {
            get { return MeasuredLocation.VerticalOffset; }
            set
            {
                // Only a vertical offset is reported as a Z change.
                MeasuredLocation.VerticalOffset = value;
                FireLocationChanged(MeasureChangeFlags.Z);
            }
        }

        //---------------------
        public double? PipeMeasuredSlope { get; set; }

        //---------------------
        public double? RimElevation { get; set; }
        
        //---------------------
        public double? MeasuredBearingToEntrance { get; set; }

        //---------------------
        public double? MeasuredOrientation { get; set; }

        //---------------------
        public double? MeasuredDiameter { get; set; }

        //---------------------
        public double? MeasuredLength { get; set; }

        //---------------------
        public double? MeasuredWidth { get; set; }
        
        //---------------------
        public double? MeasuredDistanceToEntrance { get; set; }

        //--------------------
        public bool InspectionComplete { get; set; }

        //--------------------
        public bool TieMeasurementToLastReport { get; set; }

        //--------------------
        public IGCPoint PreviousInspectionPoint { get; set; }

        //---------------------
        public bool UsingLowAccuracyGNSS { get; private set; }

        //---------------------
        public CheckMeasurementType MeasurementType { get; set; }

        //---------------------
        public CreateCheckPointCallback CreateCheckPointHandler { get; set; }

        //---------------------
        public NLLocation DesignPointLocation { get; private set; }

        //---------------------
        public string DesignPointName { get; private set; }

        //---------------------
        public bool AllowUserToOffsetMeasurement { get; private set; }
        
        //---------------------
        public NLSmartString LabelForOffsetControls { get; private set; }

        //---------------------
        public void SetAllowUserToOffsetMeasurement(NLSmartString labelForOffsetControls)
        {
            // Once enabled there is no method here to turn offsetting off again.
            AllowUserToOffsetMeasurement = true;
            LabelForOffsetControls = labelForOffsetControls;
        }
                
        //---------------------
        public CheckReportDataModel(string designPointName, NLLocation designLoc,bool usingLowAccuracyGNSS)
        {
            // Set only here, and BuildCriteriaText reads it through the criterion's DataModel.
            UsingLowAccuracyGNSS = usingLowAccuracyGNSS;
            // Starts empty so the label is not null before SetAllowUserToOffsetMeasurement is
            // called.
            LabelForOffsetControls = NLSmartString.Empty;
            DesignPointName = designPointName;
            DesignPointLocation = designLoc;
        }

        //---------------------
        public ICheckReportCriterion GenerateReportCriterion(IGCInspectionDesignCriterion designCriterion)
            => DesignToCheckFactory.CreateCheckReportCriterionForDesignCriterion(this, designCriterion);

        //---------------------
        public NLSmartString BuildCriteriaText(IGCInspectionDesignCriterion designCriterion)
        {
            // Every call creates a new report criterion from the design criterion, bound to this
            // model.
            ICheckReportCriterion checkReportCriterion = GenerateReportCriterion(designCriterion);
            return BuildCriteriaText(checkReportCriterion);
        }

        //---------------------
        public NLSmartString BuildCriteriaText(ICheckReportCriterion reportCriterion)
        {
            // The question starts the text, and each later part is appended after it.
            NLSmartString question = reportCriterion.DisplayQuestion;

            NLSmartString designRequirementText = null;
            // A design requirement is shown only when the criterion has a design value.
            if (!NLSmartString.IsNullOrEmpty(reportCriterion.DisplayDesignValue))
            {
                // In the normal case the text is the label with the design value, and the
                // tolerance is added when present.
                if (!reportCriterion.DisplayDesignToleranceOnly)
                {
                    designRequirementText = NLSmartString.FromFixedText("",
                            SCS900Strings.ValueLabelWithValueFormat(reportCriterion.DisplayDesignValueLabel,
                                reportCriterion.DisplayDesignValue));
                    if (!NLSmartString.IsNullOrEmpty(reportCriterion.DisplayTolerance))
                    {
                        designRequirementText = SCS900Strings
                            .Value_DesignWithToleranceFormat(designRequirementText,
                                SCS900Strings.Value_ToleranceInfoFormat(reportCriterion.DisplayTolerance));
                    }
                }
                else if (!NLSmartString.IsNullOrEmpty(reportCriterion.DisplayTolerance))
                {
                    // In tolerance-only mode the design value label is paired with the tolerance
                    // text in place of the value. If the tolerance is empty too, nothing is added.
                    NLSmartString toleranceText = SCS900Strings.Value_ToleranceInfoFormat(reportCriterion.DisplayTolerance);
                    designRequirementText = NLSmartString.FromFixedText("",
                            SCS900Strings.ValueLabelWithValueFormat(reportCriterion.DisplayDesignValueLabel,
                                toleranceText));
                }
                
                // The requirement may still be null here, for example when tolerance-only mode has
                // no tolerance.
                if (!NLSmartString.IsNullOrEmpty(designRequirementText))
                {
                    question = NLSmartString.FromFixedText("", question, designRequirementText);
                }
            }

            // The measured value is also tied to a design value being present. A measurement with
            // no design value is left out.
            if (!NLSmartString.IsNullOrEmpty(reportCriterion.DisplayDesignValue))
            {
                if (!NLSmartString.IsNullOrEmpty(reportCriterion.DisplayMeasuredValue))
                {
                    var measurementText = NLSmartString.FromFixedText("",
                        SCS900Strings.ValueLabelWithValueFormat(reportCriterion.DisplayMeasuredValueLabel,
                            reportCriterion.DisplayMeasuredValue));
                    question = NLSmartString.FromFixedText("", question, measurementText);
                }
            }
                    
            // A null tolerance state means no verdict, so the question ends after the values.
            if (reportCriterion.ToleranceState != null)
            {
                NLSmartString responseText;
                
                // Low-accuracy GNSS takes priority over the state. The warning is shown whatever
                // the tolerance state is.
                if (reportCriterion.DataModel.UsingLowAccuracyGNSS)
                    responseText = SCS900Strings.Warning_UnableToCheckTolWithIntGps;
                else
                {
                    CheckToleranceStates state = reportCriterion.ToleranceState.Value;
                    // Any state other than InTolerance is reported as out of tolerance.
                    responseText = (state == CheckToleranceStates.InTolerance)
                                       ? SCS900Strings.Value_InTolerance
                                       : SCS900Strings.Value_OutOfTol;
                }
                question = NLSmartString.FromFixedText("", question, responseText);
            }
            // Returns the question with its parts appended in the order question, requirement,
            // measurement, verdict.
            return question;
        }
    }
    //---------------------------------------------------------
}
