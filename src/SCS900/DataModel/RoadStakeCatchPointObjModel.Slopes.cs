/*
 * Geometry helpers that measure how far a cross-section point lies from a slope, read cut or fill
 * gradients, and build a tie slope from a polyline. Composite slopes are unwrapped by recursion. A
 * conditional slope is represented by the last of its slopes. A cut/fill slope is represented by
 * its cut half, its fill half, or whichever of the two is nearer. Types are matched with exact
 * GetType comparisons, so a subclass of a listed slope type falls through to the default result.
 */
using System;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel
    {

        #region private
        /// <returns>Offset from node.</returns>
        double GetDistanceToSlope(IXSectionSlope point, NLLocation node)
        {
            // A missing slope counts as infinitely far, so the cut/fill case below can take the
            // minimum without a special case.
            if (point == null)
                return double.MaxValue;

            // A point on the wrong side of the hinge is rejected. For a left slope this is any x
            // beyond the hinge x; for a right slope it is any x at or before it. A point exactly
            // at the hinge x therefore passes only the left test.
            if (point.IsLeftDirection())
            {
                if (node.x > point.HingePoint.xHingeLoc.x)
                    return double.MaxValue; // It is not on the slope.
            }
            if (point.IsRightDirection())
            {
                if (node.x <= point.HingePoint.xHingeLoc.x)
                    return double.MaxValue; // It is not on the slope.
            }
            if (point.GetType() == typeof(ConditionalXSectionSlope))
                return GetDistanceToSlope(((ConditionalXSectionSlope)point).GetSlopes().LastOrDefault(), node);
            else if (point.GetType() == typeof(CutFillXSectionSlope))
            {
                // Takes the nearer of the two halves. For example, 2.4 to the cut half and
                // MaxValue for a missing fill half gives 2.4.
                double d = GetDistanceToSlope(((CutFillXSectionSlope)point).CutSlope, node);
                double result = GetDistanceToSlope(((CutFillXSectionSlope)point).FillSlope, node);
                if (d < result)
                    result = d;
                return result;
            }
            else if (point.GetType() == typeof(SingleNodeXSectionSlope))
            {
                double azimuth = ((SingleNodeXSectionSlope)point).GetSlopeAzimuth();
                // Finds the foot of the perpendicular. The line from the hinge along the slope
                // azimuth meets the line through the node turned a quarter turn, and the distance
                // from the node to that point is the result.
                NLMath.LineXLine(point.HingePoint.xHingeLoc, azimuth, node, azimuth + Math.PI / 2, out NLLocation target);
                return node.Inverse(target);
            }
            else if(point.GetType() == typeof(MultiNodeXSectionSlope))
            {
                NLLocation PreviousNode = null;
                double ClosestDistance = Double.MaxValue;

                // Each consecutive pair of nodes forms a segment, and the smallest
                // point-to-segment distance wins. Nodes A, B, C give segments AB and BC; fewer
                // than two nodes leaves MaxValue.
                foreach (NLLocation nextNode in ((MultiNodeXSectionSlope)point).GetSlopeNodeLocations())
                {
                    if (PreviousNode != null)
                    {
                        double currentDistance = NLMath.DistanceFromLineToPoint2D(PreviousNode, nextNode, node);
                        if (currentDistance < ClosestDistance)
                            ClosestDistance = currentDistance;
                    }
                    PreviousNode = nextNode;
                }
                return ClosestDistance;
            }
            else return double.MaxValue;

        }

        /// <summary>
        /// Returns the gradient when the slope counts as cut, either by its SlopeType or by its own
        /// IsCut test; otherwise returns NL_MISSING_DOUBLE. found becomes true only in the
        /// multi-node branch or through the recursive call for composite slopes.
        /// </summary>
        double GetCutSlope(IXSectionSlope point, out bool found)
        {
            found = false;
            if (point == null)
                return NLConstants.NL_MISSING_DOUBLE;

            if (point.GetType() == typeof(SingleNodeXSectionSlope))
            {
                if (point.SlopeType == SlopeType.CutSlope || ((SingleNodeXSectionSlope)point).IsCut())
                    return ((SingleNodeXSectionSlope)point).Slope;
            }
            else if (point.GetType() == typeof(MultiNodeXSectionSlope))
            {
                found = true;
                if (point.SlopeType == SlopeType.CutSlope || ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).IsCut())
                    return ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).Slope;
            }
            else if (point.GetType() == typeof(ConditionalXSectionSlope))
            {
                return GetCutSlope(((ConditionalXSectionSlope)point).GetSlopes().LastOrDefault(), out found);
            }
            else if (point.GetType() == typeof(CutFillXSectionSlope))
            {
                return GetCutSlope(((CutFillXSectionSlope)point).CutSlope, out found);
            }
            return NLConstants.NL_MISSING_DOUBLE;
        }

        /// <summary>
        /// Mirrors GetCutSlope for fill: it examines the fill half of a cut/fill slope and the last
        /// slope of a conditional slope.
        /// </summary>
        double GetFillSlope(IXSectionSlope point, out bool found)
        {
            found = false;
            if (point == null)
                return NLConstants.NL_MISSING_DOUBLE;

            if (point.GetType() == typeof(SingleNodeXSectionSlope))
            {
                if (point.SlopeType == SlopeType.FillSlope || ((SingleNodeXSectionSlope)point).IsFill())
                    return ((SingleNodeXSectionSlope)point).Slope;
            }
            else if (point.GetType() == typeof(MultiNodeXSectionSlope))
            {
                found = true;
                if (point.SlopeType == SlopeType.FillSlope || ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).IsFill())
                    return ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).Slope;
            }
            else if(point.GetType() == typeof(ConditionalXSectionSlope))
            {
                return GetFillSlope(((ConditionalXSectionSlope)point).GetSlopes().LastOrDefault(), out found);
            }
            else if (point.GetType() == typeof(CutFillXSectionSlope))
            {
                return GetFillSlope(((CutFillXSectionSlope)point).FillSlope, out found);
            }
            return NLConstants.NL_MISSING_DOUBLE;
        }

        /// <summary>
        /// Builds a single-node tie slope from one end segment of a reference polyline, with both
        /// points mapped onto the cross-section plane. It returns null for a polyline with fewer
        /// than three points or when either point cannot be mapped.
        /// </summary>
        IXSectionSlope CreateXSectionNode(IGCPolyline refSlope, IGCXSection xSec, SlopeDirectionType direction, int stripeIndex)
        {
            NLSmartString name;
            const int MINPOINTCOUNT = 3;
            if (refSlope.PointCount < MINPOINTCOUNT)
                return null;

            NLLocation ptStartOnXSection;
            NLLocation ptEndOnXSection;
            // A left slope uses the first two points and a right slope uses the last two. The
            // hinge is placed at the second point taken.
            if (direction == SlopeDirectionType.Left)
            {
                bool ok = xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(0).Location, out ptStartOnXSection);
                if(!ok)
                    return null;

                ok = xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(1).Location, out ptEndOnXSection);
                if (!ok)
                    return null;
            }
            else
            {
                bool ok = xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(refSlope.PointCount - 1).Location, out ptStartOnXSection);
                // Short-circuit: the second point is mapped only when the first mapping succeeded.
                if(!ok || !xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(refSlope.PointCount - 2).Location, out ptEndOnXSection))
                    return null;
            }

            double slope = NLMath.SlopeBetweenXSectionLoc(ptStartOnXSection, ptEndOnXSection, direction == SlopeDirectionType.Left);
            // A positive gradient is labelled and typed as cut; a zero or negative gradient as
            // fill. The stripe index becomes part of the name.
            NLSmartString cutFill = (slope > 0) ? SCS900Strings.Lbl_Cut : SCS900Strings.Lbl_Fill;
            NLSmartString rightLeft = (direction == SlopeDirectionType.Left) ? SCS900Strings.Left : SCS900Strings.Right;
            name = SCS900Strings.Lbl_RoadwayTieFormat(NLSmartString.From(stripeIndex), NLSmartString.FromFixedText("", rightLeft, cutFill));

            return new SingleNodeXSectionSlope(name,
                new HingePoint(ptEndOnXSection),
                slope, (slope > 0) ? SlopeType.CutSlope : SlopeType.FillSlope, direction);
        }

        #endregion
    }
}
