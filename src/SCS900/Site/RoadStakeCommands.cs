/*
 * Runs the road feature stakeout from the shell's commands. StakeRoad reads the section at the
 * selected road's station through RoadStakeSection, which also records that station and applies
 * any subgrade. It then builds a design-feature model through SelectFeature or a custom one
 * through StakeCustom, and makes it the shared roadStake, lastModel and position job. Offset
 * changes that model's offset, RoadStakePosition reports each receiver position and arms storeJob,
 * and MoveRoadStake rebuilds the model when the road's station changes. RoadFeatureReport rebuilds
 * a design model from the road name and station attributes a stored point carries.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The road feature stakeout commands: a node of the selected road's section (a design
    /// feature), a custom feature or segment between its nodes, and the offsets staked from them.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>The road feature being staked, on the section at the road's station; null before one.</summary>
        private BaseRoadStakeFeatureObjModel roadStake;

        /// <summary>
        /// Registers the offset command, whose usage string matches the word forms Offset accepts
        /// after TakeWord has removed the slope, from and ref pairs.
        /// </summary>
        private void AddRoadStakeCommands()
        {
            AddCommand("offset", "offset D|random [slope S] [adjacent|dual prev|next [ref NODE]] [from NODE]",
                "the offset the road feature is staked at: D out from it (or wherever the position is), level or on the grade S percent, on the segment before or after it, or from another node", Offset);
        }

        /// <summary>What to stake on the road: a design feature, a custom feature or a custom segment.</summary>
        private void StakeRoad(string[] args)
        {
            // RoadSelection is called first so RoadStakeSection can write the road's station into
            // the workflow settings before the section is read.
            RoadSelectionModel road = RoadSelection();
            IGCXSection section = RoadStakeSection(road);
            BaseRoadStakeFeatureObjModel model;
            if (args[0] == "feature")
            {
                // A design model that is already staked is reused only for next or prev, so
                // stepping moves from its current node; it keeps its own section rather than the
                // one just read.
                DesignRoadStakeFeatureObjModel design = roadStake as DesignRoadStakeFeatureObjModel;
                if (args.Length == 2 && (args[1] == "next" || args[1] == "prev") && design != null)
                {
                    model = design;
                }
                else
                {
                    model = new DesignRoadStakeFeatureObjModel(section);
                }
                // The words after "feature" go to SelectFeature, so "stake feature" alone only
                // lists the nodes and leaves every stakeout field as it was.
                SelectFeature(model, args.Skip(1).ToList());
                if (args.Length == 1)
                {
                    return;
                }
            }
            else
            {
                model = StakeCustom(section, args);
            }
            // A custom feature built from START-END and a NODE segment can miss that segment, and
            // this is where that case is rejected.
            if (!model.IsObjectValid())
            {
                throw new CommandException("no feature there: the line does not cross the segment");
            }
            // All four fields change together: the shell's position handling now goes to
            // RoadStakePosition, and store has nothing to save until a position has been reported.
            roadStake = model;
            lastModel = model;
            positionJob = RoadStakePosition;
            storeJob = null;
            PrintFeature(model);
        }

        /// <summary>The road's section at its station, moved up by the subgrade (down when negative) when one is set; the station becomes the road's selected station.</summary>
        private static IGCXSection RoadStakeSection(RoadSelectionModel road)
        {
            // The "R" round-trip format with the invariant culture keeps the station exact and
            // free of local separators when it is stored as text.
            StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Set(road.StationPoint.Station.ToString("R", CultureInfo.InvariantCulture));
            IGCXSection section = road.GetXSection();
            double subgrade = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            // A zero subgrade gives back the road's section unchanged; otherwise the section is
            // offset by the subgrade using the offset type held in the stakeout settings.
            return subgrade == 0.0 ? section : section.CreateGradeOffsetXSection(subgrade, (ShapeOffsetType)StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue);
        }

        /// <summary>Picks the design feature: a node by name, the next or previous node, or the node nearest a section location; alone, lists the nodes.</summary>
        private void SelectFeature(BaseRoadStakeFeatureObjModel model, List<string> words)
        {
            IGCPoint selected = null;
            // The selected point returned through the ref argument is not used; only the list is
            // needed here.
            List<IGCPoint> nodes = model.GetSelectablePointList(SelectionRoadObjType.Point, ref selected, false);
            if (words.Count == 0)
            {
                foreach (IGCPoint node in nodes)
                {
                    output.WriteLine("  {0}", SectionPointText(model, node));
                }
                return;
            }
            if (words.Count == 1 && (words[0] == "next" || words[0] == "prev"))
            {
                if (words[0] == "next")
                {
                    model.SelectNextObject(SelectionRoadObjType.Point);
                }
                else
                {
                    model.SelectPreviousObject(SelectionRoadObjType.Point);
                }
            }
            else if (words.Count == 3 && words[0] == "near")
            {
                // With double.MaxValue as the distance limit, the node nearest the given section
                // offset and elevation is selected however far away it is.
                model.SelectObjectOnNewMousePosition(new NLLocation(NumberArgument(words[1]), NumberArgument(words[2])), SelectionRoadObjType.Point, double.MaxValue);
            }
            else if (words.Count == 1)
            {
                // A single word other than next or prev is a node name, resolved by Node, which
                // throws when the section has no such node.
                model.SetSelectedPointFromList(Node(model, words[0]), SelectionRoadObjType.Point);
            }
            else
            {
                throw new CommandException("stake feature takes a node, next, prev or near OFFSET ELEV");
            }
        }

        /// <summary>
        /// The section's node of that name; NAME:left or NAME:right picks the side where both have
        /// one, else the node on the staked feature's side is taken, or the leftmost.
        /// </summary>
        private static IGCPoint Node(BaseRoadStakeFeatureObjModel model, string text)
        {
            string[] parts = text.Split(':');
            IGCPoint selected = null;
            // Every node with the bare name is kept, because a symmetric section can have one node
            // of that name on each side.
            List<IGCPoint> nodes = model.GetSelectablePointList(SelectionRoadObjType.Point, ref selected, false).Where(p => p.Name == parts[0]).ToList();
            // Worked example: "EOP:left" gives side -1, "EOP:right" gives 1, and a bare "EOP" with
            // the staked feature at section offset 3.5 gives 1; with no feature point, side is 0
            // and any side matches.
            int side = parts.Length == 2 && (parts[1] == "left" || parts[1] == "right") ? (parts[1] == "left" ? -1 : 1)
                : model.FeaturePoint == null ? 0 : System.Math.Sign(SectionLoc(model, model.FeaturePoint).x);
            // When no node of that name lies on the wanted side, the first node of that name on
            // any side is taken instead.
            IGCPoint node = nodes.FirstOrDefault(p => side == 0 || System.Math.Sign(SectionLoc(model, p).x) == side) ?? nodes.FirstOrDefault();
            // A name with more than one colon, or a name that matches no node, is refused.
            if (node == null || parts.Length > 2 || (parts.Length == 2 && side == 0))
            {
                throw new CommandException("the section has no node " + text);
            }
            return node;
        }

        /// <summary>
        /// Projects a point's location into the working section's plane: x is the offset across the
        /// section, with negative values taken as the left side elsewhere in this code, and y is
        /// the elevation.
        /// </summary>
        private static NLLocation SectionLoc(BaseRoadStakeObjModel model, IGCPoint point)
        {
            NLLocation x;
            model.WorkingXSection.XSectionPlane.MapPointOntoXSection(point.Location, out x);
            return x;
        }

        /// <summary>A custom feature (where START-END crosses the segment out from NODE) or a custom segment START-END, at a segment offset.</summary>
        private BaseCustomRoadStakeFeatureObjModel StakeCustom(IGCXSection section, string[] args)
        {
            // The words are copied so that removing segoffset leaves the caller's args untouched.
            List<string> words = args.ToList();
            double segmentOffset = 0.0;
            ShapeOffsetType offsetType = ShapeOffsetType.VERTICAL;
            int at = words.IndexOf("segoffset");
            if (at >= 0)
            {
                // segoffset must be the last three words. For example, "custom A B across C
                // segoffset 0.2 vertical" has 8 words and at is 5; 5 + 3 = 8 passes, and removing
                // the three leaves 5 words.
                if (at + 3 != words.Count || (words[at + 2] != "vertical" && words[at + 2] != "horizontal"))
                {
                    throw new CommandException("segoffset takes a distance, then vertical or horizontal, last");
                }
                segmentOffset = NumberArgument(words[at + 1]);
                offsetType = words[at + 2] == "vertical" ? ShapeOffsetType.VERTICAL : ShapeOffsetType.HORIZONTAL;
                words.RemoveRange(at, 3);
            }
            BaseCustomRoadStakeFeatureObjModel model;
            // "custom START END across NODE" is exactly five words; "segment START END" is exactly
            // three.
            if (words[0] == "custom" && words.Count == 5 && words[3] == "across")
            {
                CustomRoadStakeFeatureObjModel custom = new CustomRoadStakeFeatureObjModel(section);
                IGCPoint node = Node(custom, words[4]);
                // A node left of the centre line (x < 0) takes the segment before it, any other
                // node the one after it, so the segment runs outward from the node; a node at x =
                // 0 takes the next segment.
                custom.CustomSegment = SectionLoc(custom, node).x < 0.0 ? custom.GetPreviousSegment(node) : custom.GetNextSegment(node);
                model = custom;
            }
            else if (words[0] == "segment" && words.Count == 3)
            {
                model = new CustomSegmentRoadStakeFeatureObjModel(section);
            }
            else
            {
                throw new CommandException("stake custom START END across NODE or stake segment START END, then segoffset D vertical|horizontal");
            }
            // Start and end are set after the model's kind is chosen, since both custom models
            // resolve their nodes through Node on their own section.
            model.SetSelectedPointFromList(Node(model, words[1]), SelectionRoadObjType.Point_Start);
            model.SetSelectedPointFromList(Node(model, words[2]), SelectionRoadObjType.Point_End);
            // Without segoffset the model gets a vertical type and a zero offset.
            model.SetSelectedSegmentOffsetType(offsetType);
            model.SetSelectedSegmentOffset(segmentOffset);
            return model;
        }

        /// <summary>A point of the section: its name, offset and elevation.</summary>
        private static string SectionPointText(BaseRoadStakeObjModel model, IGCPoint point)
        {
            NLLocation x = SectionLoc(model, point);
            // An unnamed point is shown as "?".
            return string.Format("{0}  offset {1}  elevation {2}", point.Name ?? "?", ValueText(DoubleFormatTypes.Offset, x.x), ValueText(DoubleFormatTypes.Elevation, x.y));
        }

        private void PrintFeature(BaseRoadStakeFeatureObjModel model)
        {
            // The model's FeaturePoint is passed straight to SectionPointText, which maps it onto
            // the section.
            output.WriteLine("staking {0} at station {1}: {2}", model.StakeRoadFeatureMethod, model.FormatStation(model.WorkingStation.Station), SectionPointText(model, model.FeaturePoint));
        }

        /// <summary>
        /// Guards the offset command, and any caller needing the staked feature, against running
        /// before a feature has been staked.
        /// </summary>
        private BaseRoadStakeFeatureObjModel RoadStake()
        {
            if (roadStake == null)
            {
                throw new CommandException("stake a road feature first (stake feature NODE)");
            }
            return roadStake;
        }

        /// <summary>Applies the offset to the road feature staked.</summary>
        private void Offset(string[] args)
        {
            BaseRoadStakeFeatureObjModel model = RoadStake();
            List<string> words = args.ToList();
            if (words.Count == 0)
            {
                throw new CommandException("offset takes a distance or random");
            }
            // With random, the horizontal value is 0 and the offset follows wherever the position
            // stands across the section.
            bool random = words[0] == "random";
            HorizontalOffset horizontal = new HorizontalOffset(random ? StakeHorizontalOffset.Random : StakeHorizontalOffset.Fixed, random ? 0.0 : NumberArgument(words[0]));
            // The slope is entered in percent: "slope 2" becomes 0.02, and leaving it out gives 0,
            // a level offset.
            double slope = TakeNumber(words, "slope") / 100.0;
            // TakeWord removes each key and its value, so the length checks below see only the
            // distance and the segment words.
            string from = TakeWord(words, "from");
            string reference = TakeWord(words, "ref");
            RoadStakeOffsetObject offset;
            // Example: "offset 1.5 dual next ref CL" leaves [1.5, dual, next] with reference "CL",
            // which takes this branch.
            if (words.Count == 3 && (words[1] == "adjacent" || words[1] == "dual") && (words[2] == "prev" || words[2] == "next"))
            {
                offset = SegmentOffset(model, horizontal, words[1] == "dual", words[2] == "prev", reference);
            }
            else if (words.Count == 1 && reference == null)
            {
                offset = new SlopeBasedRoadStakeOffsetObject(horizontal) { Slope = slope };
            }
            else
            {
                throw new CommandException("offset takes D|random [slope S], then adjacent|dual prev|next [ref NODE], or from NODE");
            }
            // from applies to either kind of offset and names the node the offset is measured
            // from.
            if (from != null)
            {
                offset.SetStakeOffsetPoint(Node(model, from));
            }
            // The previous offset is kept so a design model that rejects the new one is put back
            // as it was; custom models are not checked here.
            RoadStakeOffsetObject previous = model.OffsetObj;
            model.ApplyOffset(offset);
            DesignRoadStakeFeatureObjModel design = model as DesignRoadStakeFeatureObjModel;
            bool invalidProjection;
            if (design != null && !design.IsOffsetValid(out invalidProjection))
            {
                model.ApplyOffset(previous);
                // invalidProjection tells apart a feature that cannot be projected onto a vertical
                // segment from one with no segment at the offset.
                throw new CommandException(invalidProjection ? "the feature cannot be projected onto a vertical segment" : "the feature has no segment there");
            }
            lastModel = model;
            output.WriteLine("offset {0}", offset.OffsetType);
        }

        /// <summary>An offset along the segment before or after the feature, and for dual the other side's segment (or the one from NODE) too.</summary>
        private static RoadStakeOffsetObject SegmentOffset(BaseRoadStakeFeatureObjModel model, HorizontalOffset horizontal, bool dual, bool previous, string reference)
        {
            // Both custom model kinds are turned away from dual offsets here.
            if (dual && !(model is DesignRoadStakeFeatureObjModel))
            {
                throw new CommandException("a dual offset is for design features");
            }
            AdjacentSegmentBasedRoadFeatureOffsetObject offset = dual
                ? new DualSegmentsBasedRoadFeatureOffsetObject(horizontal)
                : new AdjacentSegmentBasedRoadFeatureOffsetObject(horizontal);
            // The previous flag picks the segment before or after the feature point and is passed
            // along with it.
            offset.SetAdjacentSegment(previous ? model.GetPreviousSegment(model.FeaturePoint) : model.GetNextSegment(model.FeaturePoint), previous);
            if (dual)
            {
                // For dual, the reference segment lies on the opposite side of the from node (the
                // feature point unless ref names another node): prev here takes that node's next
                // segment, and next takes its previous one.
                IGCPoint from = reference == null ? model.FeaturePoint : Node(model, reference);
                ((DualSegmentsBasedRoadFeatureOffsetObject)offset).ReferenceSegment = previous ? model.GetNextSegment(from) : model.GetPreviousSegment(from);
            }
            return offset;
        }

        /// <summary>Takes "KEY VALUE" out of the words: the value, or null when the key is not there.</summary>
        private static string TakeWord(List<string> words, string key)
        {
            // Only the first occurrence of the key is taken. For example, [1.5, slope, 2] with key
            // "slope" gives "2" and leaves [1.5].
            int at = words.IndexOf(key);
            if (at < 0)
            {
                return null;
            }
            // A key given as the last word, with no value after it, is an error rather than a
            // missing value.
            if (at + 1 >= words.Count)
            {
                throw new CommandException(key + " takes a value");
            }
            string value = words[at + 1];
            words.RemoveRange(at, 2);
            return value;
        }

        private static double TakeNumber(List<string> words, string key)
        {
            string value = TakeWord(words, key);
            // A key that is absent reads as 0.
            return value == null ? 0.0 : NumberArgument(value);
        }

        /// <summary>Reports the road feature stakeout at the position, and lets "store" save it.</summary>
        private void RoadStakePosition(NLLocation position)
        {
            BaseRoadStakeFeatureObjModel model = roadStake;
            // storeJob is cleared before any check, so a rejected position leaves store with no
            // earlier point to save.
            storeJob = null;
            // topOfStake is copied from the shell's state on each position, so a change takes
            // effect at the next position.
            model.TopOfStake = topOfStake;
            lastModel = model;
            Named(model, model.FeaturePoint == null ? string.Empty : model.FeaturePoint.Name, string.Empty);
            // The position is refused either when it is only 2D or when the road's station has
            // moved off the model's section.
            if (!model.IsPointStakeable(position))
            {
                throw new CommandException(!position.Is3d() ? "the position has no elevation to stake a road feature"
                    : "the road's station is not the section's: stake the feature again");
            }
            // The measured station and offset are set before the report is generated, so the
            // report reflects this position.
            IGCAlignment alignment = MeasureAlongRoad(model, position);
            PrintReport(model.GenerateReport(position));
            NLSmartString warning;
            // An invalid guide line offset is only warned about; the report has already been
            // printed and store is still armed.
            if (!model.IsGuideLineOffsetValid(position, out warning))
            {
                output.WriteLine("warning: " + warning);
            }
            // The road's name is captured here and stored as the point's reference line, which
            // RoadFeatureReport later uses to find the road again.
            string roadName = alignment.FullName;
            storeJob = words => StoreWithAttributes(words, model.GetStakedPtAttributes(), model.GetStakedPtAttribute,
                attributes => attributes[PointAttributes.ReferenceLineInfo] = new JOB_REFERENCE_LINE_INFO { wzLineName = roadName });
        }

        /// <summary>The road feature stakeout's section map objects, at the receiver's position.</summary>
        private void PrintRoadStakeXSection()
        {
            // Prints only while the road feature stakeout owns the position handling, checked by
            // comparing the delegate with RoadStakePosition.
            if (roadStake != null && positionJob == (System.Action<NLLocation>)RoadStakePosition)
            {
                PrintMapObjects(roadStake.GetXSectionMapObjects(GpsReceiver.Instance.Position, ui));
            }
        }

        /// <summary>Sets the road stakeout's measured station and offset, where the position stands along the selected road; gives the road's alignment.</summary>
        private IGCAlignment MeasureAlongRoad(BaseRoadStakeObjModel model, NLLocation position)
        {
            IGCAlignment alignment = RoadSelection().Alignment;
            StationPoint measured;
            double measuredOffset;
            // When the position cannot be placed on the alignment, the model keeps the measured
            // station and offset it had before.
            if (alignment.GetStationOffsetOfPoint(position, out measured, out measuredOffset, true))
            {
                model.MeasuredStation = measured;
                model.MeasuredStationOffset = measuredOffset;
            }
            return alignment;
        }

        /// <summary>Moves the road feature stakeout to the section at the road's new station, with its feature and offset.</summary>
        private void MoveRoadStake()
        {
            RoadSelectionModel road = alignmentSelection as RoadSelectionModel;
            // Does nothing unless a road is selected and the road feature stakeout owns the
            // position handling.
            if (roadStake == null || road == null || positionJob != (System.Action<NLLocation>)RoadStakePosition)
            {
                return;
            }
            // The new model is built on the section at the road's current station, taking over the
            // old model's feature and offset.
            BaseRoadStakeFeatureObjModel model = (BaseRoadStakeFeatureObjModel)roadStake.CreateNewStakeoutRoadModel(RoadStakeSection(road));
            // When the feature is not found in the new section, the stakeout is stopped entirely,
            // so later positions and stores cannot use the old section.
            if (model == null || !model.IsObjectValid())
            {
                roadStake = null;
                positionJob = null;
                storeJob = null;
                throw new CommandException("the road feature is not in the section here");
            }
            roadStake = model;
            lastModel = model;
            PrintFeature(model);
        }

        /// <summary>The report of a stored road feature point, on its road's section at its station.</summary>
        private void RoadFeatureReport(IGCPoint stored)
        {
            object lineInfo = stored[PointAttributes.ReferenceLineInfo];
            // The road is looked up by the line name that RoadStakePosition's store wrote into the
            // point's attributes.
            ProRoad road = lineInfo == null ? null : db.GetRoadDoc().GetRoad(((JOB_REFERENCE_LINE_INFO)lineInfo).wzLineName);
            object stationOffset = stored[PointAttributes.DesignStationOffset];
            if (road == null || stationOffset == null)
            {
                throw new CommandException("point " + stored.Name + " has no road and station to report on");
            }
            // Only the design station is used; the section is rebuilt at that station, and the
            // report is generated for the stored point.
            double station = ((JOB_STATIONOFFSET)stationOffset).dStation;
            DesignRoadStakeFeatureObjModel model = new DesignRoadStakeFeatureObjModel(new ProRoadingAlignment(road).GetXSection(new StationPoint(null, station)));
            lastModel = model;
            PrintReport(model.GenerateReport(stored));
        }
    }
}
