using System;
using System.Collections.Generic;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;


namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Road Catch Point Data Model
    /// </summary>
    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IStakeoutRoadCatchPointModel
    {
        /// <summary>
        /// Construct the Road Catch Point model
        /// </summary>
        /// <param name="xsection">The xsection used</param>
        public RoadStakeCatchPointObjModel(IGCXSection xsection)
            : base(xsection)
        {
        }

        #region Road Tie/Catch Data Logic

        protected IXSectionSlope m_WorkingSlope;
        protected List<IXSectionSlope> m_UserDefinedSlopes;

        /// <summary>
        /// A property that holds the working slope.
        /// This can change as new slope is selected to be working.
        /// </summary>
        public IXSectionSlope WorkingSlope
        {
            get
            {
                return m_WorkingSlope;
            }
        } //end WorkingSlope Property

        /// <summary>
        /// A method to clear working slope
        /// </summary>
        public void ClearWorkingSlope()
        {
            this.m_WorkingSlope = null;
        }

        /// <summary>
        /// A method to check if custom tie is the working slope
        /// </summary>
        /// <returns>True if custom tie is the working slope</returns>
        public virtual bool CustomTieIsWorkingSlope()
        {
            return false;
        } //end CustomTieIsWorkingSlope method

        /// <summary>
        /// A method clear the custom tie slope
        /// </summary>
        public virtual void ClearCustomTieSlope()
        {
        } //end ClearCustomTieSlope method

        /// <summary>
        /// A method that returns the avaialble slopes for selection
        /// </summary>
        public virtual IEnumerable<IXSectionSlope> GetSlopes()
        {
            SlopeType[] slopeTypeArray =
            {
                SlopeType.DESIGN_AND_TIE,
                SlopeType.USER_DEFINED_TIE,
                SlopeType.USER_DEFINED_SURVEY
            };

            // While user defined tie slopes exist they replace the design/tie slopes completely,
            // so list indexes and stepping follow that list instead.
            if (m_UserDefinedSlopes != null)
            {
                //User defined slopes
                foreach (IXSectionSlope slope in m_UserDefinedSlopes)
                    yield return slope;
            }
            else
            {
                //Design/tie slopes
                if (WorkingXSection != null)
                {
                    // Slopes come out in the order of this array, so list indexes and
                    // previous/next stepping depend on it.
                    foreach (SlopeType slopeType in slopeTypeArray)
                    {
                        IEnumerable<IXSectionSlope> workingSlopes = WorkingXSection.GetSlopes((uint)slopeType);
                        foreach (IXSectionSlope slope in workingSlopes)
                        {
                            yield return slope;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Slope used determines the working slope to determine in/out.
        /// returns the distance of from MapPointConverted to the working slope.
        /// A negative value in returned if the MapPointConverted is outside the slope.
        /// </summary>
        /// <param name="gpsLoc">The gps location of the data collector</param>
        public double SlopeUsed(NLLocation gpsLoc)
        {
            // Sentinel returned when there is no working slope, no cross-section, the point cannot
            // be mapped onto the section plane, or the slope does not cross the ground; callers
            // must test for it rather than treat it as a distance.
            double dReturnValue = NLConstants.NL_MISSING_DOUBLE;

            if (m_WorkingSlope != null && WorkingXSection != null)
            {
                SlopeType nType = SlopeType.None;
                NLLocation mapPoint;

                /// Add pole height properties
                double dPoleHeightOffset = 0.0;

                /// Map Gps Location onto the XSection plane.
                bool bValidPoint = WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out mapPoint);
                if (!bValidPoint)
                    return dReturnValue;

                // A stake method of None leaves the offset at zero; dual-nail and any other
                // non-single method use the dual offset setting.
                if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                {
                    if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle)
                        dPoleHeightOffset = StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue;
                    else
                        dPoleHeightOffset = StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                }

                // With a nail offset the mapped point is raised by the offset before intersecting,
                // so the reported distance is measured from the nail height rather than the GPS
                // height.
                if (dPoleHeightOffset != 0)
                {
                    // add the pole height to the gps height change working slope in functions return value in the end
                    NLLocation pt2 = new NLLocation(mapPoint.x, mapPoint.y + dPoleHeightOffset);
                    if (m_WorkingSlope.SlopeXGround(pt2, out NLLocation intPt) == true)
                    {
                        m_WorkingSlope.IntersectingSlope(intPt, out dReturnValue, out nType, out _);
                        // The magnitude from IntersectingSlope is kept and only the sign is
                        // forced: negative when the point lies outside the slope, positive
                        // otherwise.
                        dReturnValue = nType == SlopeType.OUT ? -Math.Abs(dReturnValue) : Math.Abs(dReturnValue);
                    }
                }
                else if (m_WorkingSlope.SlopeXGround(mapPoint, out NLLocation intersectPt) == true)
                {
                    m_WorkingSlope.IntersectingSlope(intersectPt, out dReturnValue, out nType, out _);
                    dReturnValue = nType == SlopeType.OUT ? -Math.Abs(dReturnValue) : Math.Abs(dReturnValue);
                }
            }
            return dReturnValue;
        } //end SlopeUsed method

        /// <summary>
        /// SelectObjectOnNewMousePosition is an interface function to select an object on map.
        /// </summary>
        /// <param name="loc">The location used to select object</param>
        /// <param name="type">The type of the object to select</param>
        /// <param name="dSearchRadius">The selecting radius</param>
        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
            if (WorkingXSection != null)
            {
                IXSectionSlope selectedSlope = null;

                /// First find the the nearest road object.
                double dSelectedDistance = Double.MaxValue;

                /// Next object projected distance.
                double dDistanceNext = Double.MaxValue;

                foreach (IXSectionSlope xSectionSlope in GetSlopes())
                {
                    dDistanceNext = GetDistanceToSlope(xSectionSlope, loc);

                    /// Check if the slope is near enough and is closer than last line.
                    if (dDistanceNext <= dSearchRadius && dDistanceNext < dSelectedDistance)
                    {
                        dSelectedDistance = dDistanceNext;
                        selectedSlope = xSectionSlope;
                    }
                }

                if (selectedSlope != null)
                {
                    m_WorkingSlope = selectedSlope;
                }
                else
                {
                    m_WorkingSlope = null;
                }
            }
        } //end SelectObjectOnNewMousePosition method

        /// <summary>
        /// SelectObjectFromList is an interface function to select an object from a list.
        /// </summary>
        /// <param name="nSelectedIndex">The index of the selected object</param>
        public virtual void SelectObjectFromList(int nSelectedIndex)
        {
            // Loop through the available/Potential nodes.
            int index = 0;

            // An index past the end or negative leaves the working slope unchanged.
            foreach (IXSectionSlope slope in GetSlopes())
            {
                if (nSelectedIndex == index)
                {
                    m_WorkingSlope = slope;
                    break;
                }
                index++;
            }
        } //end SelectObjectFromList method

        /// <summary>
        /// This method selects the previous object
        /// </summary>
        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
            // With no working slope, "previous" starts at the first slope while "next" starts at
            // the last, so one step from empty lands on an end of the list.
            if (m_WorkingSlope == null)
            {
                /// Select the first slope.
                m_WorkingSlope = GetSlopes().FirstOrDefault();
            }
            else
            {
                /// Get the first slope
                if (GetSlopes().FirstOrDefault() != m_WorkingSlope)
                {
                    IXSectionSlope prevSlope = null;

                    foreach (IXSectionSlope slope in GetSlopes())
                    {
                        // The prevSlope check skips the first element; the first slope is handled
                        // by the wrap-around branch.
                        if (prevSlope != null && m_WorkingSlope == slope)
                        {
                            m_WorkingSlope = prevSlope;
                            return;
                        }

                        prevSlope = slope;
                    }

                    /// The working slope is no longer available
                    m_WorkingSlope = null;
                }
                else
                {
                    //Wrap around, select the last one
                    m_WorkingSlope = GetSlopes().LastOrDefault();
                }
            }
        } //end SelectPreviousObject method

        /// <summary>
        /// This method selects the next object base on type.
        /// </summary>
        public override void SelectNextObject(SelectionRoadObjType type)
        {
            if (m_WorkingSlope == null)
            {
                m_WorkingSlope = GetSlopes().LastOrDefault();
            }
            else
            {
                // Stepping past the last slope wraps to the first, as previous wraps from the
                // first to the last.
                if (GetSlopes().LastOrDefault() != m_WorkingSlope)
                {
                    Boolean bFoundNext = false;
                    foreach (IXSectionSlope slope in GetSlopes())
                    {
                        if (bFoundNext)
                        {
                            m_WorkingSlope = slope;
                            return;
                        }

                        if (m_WorkingSlope == slope)
                        {
                            bFoundNext = true;
                        }
                    }

                    /// The working slope is no longer available
                    m_WorkingSlope = null;
                }
                else
                {
                    /// Last one is wrapped around to first
                    m_WorkingSlope = GetSlopes().FirstOrDefault();
                }
            }
        } //end SelectNextObject method

        public override bool IsObjectValid()
        {
            return (WorkingSlope != null);
        }

        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            return (WorkingSlope != null);
        }

        /// <summary>
        /// This method creates the tie/catch slope based on xsection and slope type.
        /// </summary>
        /// <param name="newXSection">The xsection used to create tie/catch slope</param>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel Model)
        {
            // Model must be a RoadStakeCatchPointObjModel because the working slope is written
            // straight into its field below.
            if (Model == null || Model as RoadStakeCatchPointObjModel == null)
            {
                return false;
            }

            if (newXSection == null)
            {
                return false;
            }

            BaseStakeoutModel baseModel = (BaseStakeoutModel)Model;
            baseModel.CopyAttributeMap(this);

            // With outer segments treated as ties, the slope is matched by name among the left and
            // right outer grades; otherwise a similar slope is asked of the new cross-section.
            if (StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
            {
                bool bNewObject = false;

                int iOuterGradeIndex = 0;
                foreach (IGCPolyline grade in newXSection.GetBasePolylines(2))
                {
                    // Left slope
                    IXSectionSlope slope = CreateXSectionNode(grade, newXSection, SlopeDirectionType.Left, iOuterGradeIndex);

                    // This branch dereferences m_WorkingSlope, so it relies on a working slope
                    // being set before a model is made for a new cross-section.
                    if (slope != null)
                    {
                        /// Find the same named slope.
                        if (m_WorkingSlope.Name.Equals(slope.Name))
                        {
                            ((RoadStakeCatchPointObjModel)Model).m_WorkingSlope = slope;
                            bNewObject = true;
                            // A left match ends the search; a right match returns at once, so left
                            // is preferred when both sides share the name.
                            break;
                        }
                    }

                    // Right slope
                    slope = CreateXSectionNode(grade, newXSection, SlopeDirectionType.Right, iOuterGradeIndex);
                    if (slope != null)
                    {
                        /// Find the same named slope.
                        if (m_WorkingSlope.Name.Equals(slope.Name))
                        {
                            ((RoadStakeCatchPointObjModel)Model).m_WorkingSlope = slope;
                            return (true);
                        }
                    }
                    iOuterGradeIndex++;
                }

                if (bNewObject == true)
                    return (true);

                return (false);
            }

            // A null result means no counterpart slope in the new section, and CreateRoadModel
            // then returns null.
            IXSectionSlope outerSlope = newXSection.GetSimilarSlope(m_WorkingSlope, WorkingXSection);
            if (outerSlope != null)
            {
                ((RoadStakeCatchPointObjModel)Model).m_WorkingSlope = outerSlope;
                return true;
            }

            return false;
        } //end CreateRoadObjects method

        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            IStakeoutRoadModel newRoadModel = new RoadStakeCatchPointObjModel(newXSection);

            // No model is returned unless the working slope was carried over, so a new model
            // always starts with a working slope.
            if (CreateRoadObjects(newXSection, ref newRoadModel) == false)
                return null;

            return newRoadModel;
        } //end CreateRoadModel method

        protected override void UpdateSelectedObjects(IGCXSection newXSection)
        {
        } //end UpdateSelectedObjects method

        /// <summary>
        /// Create user defined tie slopes. They are the previous available slopes before
        /// offseting, expanding/shrinking and creating custom tie. Once close the optional
        /// dialog it removes all user defined tie slopes.
        /// </summary>
        /// <param name="bCreate">Where user defined tie slopes to be created</param>
        public void CreateUserDefinedTieSlopes(bool bCreate)
        {
            if (WorkingXSection == null)
                return;

            if (bCreate == true)
            {
                // The list is reused and emptied rather than appended to, so calling with true
                // twice does not duplicate slopes.
                if (m_UserDefinedSlopes == null)
                    m_UserDefinedSlopes = new List<IXSectionSlope>();
                else
                    m_UserDefinedSlopes.Clear();

                int iOuterGradeIndex = 0;
                // Left then right for each outer grade, which fixes the order of the user defined
                // list used for selection.
                foreach (IGCPolyline grade in WorkingXSection.GetBasePolylines(2))
                {
                    IXSectionSlope slope = CreateXSectionNode(grade, WorkingXSection, SlopeDirectionType.Left, iOuterGradeIndex);
                    if (slope != null)
                        m_UserDefinedSlopes.Add(slope);

                    slope = CreateXSectionNode(grade, WorkingXSection, SlopeDirectionType.Right, iOuterGradeIndex);
                    if (slope != null)
                        m_UserDefinedSlopes.Add(slope);
                    iOuterGradeIndex++;
                }
            }
            else
            {
                if (m_UserDefinedSlopes != null)
                    m_UserDefinedSlopes.Clear();

                // Setting the list to null, not just empty, makes GetSlopes go back to the
                // design/tie slopes.
                m_UserDefinedSlopes = null;
            }
        }

        #endregion
    } //end RoadStakeCatchPointObjModel class
} //end Brimeto.SCS900.DataModel namespace
