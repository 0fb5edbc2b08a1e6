using System.Collections.Generic;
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
    /// The road catch point commands: a tie slope of the selected road's section (a design tie, a
    /// custom tie at a node, or a tie from the centre line at a HAL/VAL offset) staked where it
    /// meets the ground.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>The road catch point being staked, on the section at the road's station; null before one.</summary>
        private RoadStakeCatchPointObjModel roadCatch;

        private void AddRoadCatchCommands()
        {
            AddCommand("slope", "slope N|next|prev|OFFSET ELEV", "picks the road catch point's tie slope: by its number in the list, the next or previous, or the one nearest a section location", PickSlope);
        }

        /// <summary>
        /// stake road catch (the design ties, to pick with "slope"), stake road catch node OFFSET
        /// ELEV … (a custom tie) or stake road catch CUT FILL … (a HAL/VAL tie).
        /// </summary>
        private void StakeRoadCatch(List<string> words)
        {
            IGCXSection section = RoadStakeSection(RoadSelection());
            RoadStakeCatchPointObjModel model;
            if (words.Count == 0)
            {
                model = new RoadStakeCatchPointObjModel(section);
            }
            else if (words[0] == "node")
            {
                model = CustomTie(section, words);
            }
            else
            {
                model = HalValTie(section, words);
            }
            UseOuterSegmentsAsTies(model);
            StartRoadCatch(model);
        }

        /// <summary>With RoadOuterSegmentAsTie, the section's outer segments become the ties to pick from; the working slope stays the one of its name.</summary>
        private static void UseOuterSegmentsAsTies(RoadStakeCatchPointObjModel model)
        {
            if (StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
            {
                IXSectionSlope working = model.WorkingSlope;
                model.CreateUserDefinedTieSlopes(true);
                model.SelectObjectFromList(working == null ? -1 : model.GetSlopes().ToList().FindIndex(slope => working.Name.Equals(slope.Name)));
            }
        }

        private void StartRoadCatch(RoadStakeCatchPointObjModel model)
        {
            roadCatch = model;
            roadStake = null;
            lastModel = model;
            positionJob = RoadCatchPosition;
            storeJob = null;
            PrintSlopes(model);
        }

        /// <summary>The slopes to pick from, the working one marked, and its grades.</summary>
        private void PrintSlopes(RoadStakeCatchPointObjModel model)
        {
            output.WriteLine("catch point at station {0}", model.FormatStation(model.WorkingStation.Station));
            int number = 1;
            foreach (IXSectionSlope slope in model.GetSlopes().Where(s => s != null))
            {
                output.WriteLine("{0} {1,2} {2}", slope == model.WorkingSlope ? "*" : " ", number++, SlopeLine(slope));
            }
            if (model.WorkingSlope == null)
            {
                output.WriteLine("no slope picked (slope N|next|prev|OFFSET ELEV)");
                return;
            }
            NLSmartString cut, fill;
            model.GetSlopeText(out cut, out fill);
            output.WriteLine("slope {0}: cut {1}  fill {2}", SlopeLine(model.WorkingSlope), (object)cut ?? "-", (object)fill ?? "-");
        }

        /// <summary>A slope's name, side and hinge (offset and elevation).</summary>
        private static string SlopeLine(IXSectionSlope slope)
        {
            NLLocation hinge = slope.HingePoint.xHingeLoc;
            return string.Format("{0}{1} hinge offset {2}  elevation {3}", slope.Name, IsEmpty(slope.Name) ? slope.IsLeftDirection() ? "left" : "right" : string.Empty,
                ValueText(DoubleFormatTypes.Offset, hinge.x), ValueText(DoubleFormatTypes.Elevation, hinge.y));
        }

        private RoadStakeCatchPointObjModel RoadCatch()
        {
            if (roadCatch == null)
            {
                throw new CommandException("stake a road catch point first (stake road catch)");
            }
            return roadCatch;
        }

        private void PickSlope(string[] args)
        {
            RoadStakeCatchPointObjModel model = RoadCatch();
            if (args.Length == 1 && (args[0] == "next" || args[0] == "prev"))
            {
                if (args[0] == "next")
                {
                    model.SelectNextObject(SelectionRoadObjType.Tie);
                }
                else
                {
                    model.SelectPreviousObject(SelectionRoadObjType.Tie);
                }
            }
            else if (args.Length == 1)
            {
                double number = NumberArgument(args[0]);
                int count = model.GetSlopes().Count(slope => slope != null);
                if (number < 1.0 || number > count)
                {
                    throw new CommandException(string.Format("slope {0}: the section has {1} ties to pick from", args[0], count));
                }
                model.SelectObjectFromList((int)number - 1);
            }
            else if (args.Length == 2)
            {
                model.SelectObjectOnNewMousePosition(new NLLocation(NumberArgument(args[0]), NumberArgument(args[1])), SelectionRoadObjType.Tie, SearchRadius);
            }
            else
            {
                throw new CommandException("slope takes a number, next, prev or a section location OFFSET ELEV");
            }
            lastModel = model;
            PrintSlopes(model);
        }

        /// <summary>
        /// node OFFSET ELEV [cut original|none|GRADE] [fill original|none|GRADE] [offset H slope S]:
        /// a tie hinged on the section's node nearest the location (within the pick radius), its
        /// cut and fill the design's, none or keyed in (percent), moved out by H on the grade S.
        /// </summary>
        private RoadStakeCatchPointCustomTieObjModel CustomTie(IGCXSection section, List<string> words)
        {
            string cut = TakeWord(words, "cut") ?? "original";
            string fill = TakeWord(words, "fill") ?? "original";
            string offset = TakeWord(words, "offset");
            string slope = TakeWord(words, "slope");
            if (words.Count != 3 || (offset == null) != (slope == null))
            {
                throw new CommandException("stake road catch node takes OFFSET ELEV [cut original|none|GRADE] [fill original|none|GRADE] [offset H slope S]");
            }
            NLLocation hinge = new NLLocation(NumberArgument(words[1]), NumberArgument(words[2]));
            HingePoint hingePoint = new HingePoint(hinge);
            SlopeDirectionType side = hinge.x < 0.0 ? SlopeDirectionType.Left : SlopeDirectionType.Right;
            CutFillXSectionSlope keyed = new CutFillXSectionSlope(KeyedTie(fill, -1.0, SlopeType.FillSlope, hingePoint, side),
                KeyedTie(cut, 1.0, SlopeType.CutSlope, hingePoint, side), SCS900.Resources.SCS900Strings.Txt_UserDefinedTie, hingePoint, side);
            RoadStakeCatchPointCustomTieObjModel model = new RoadStakeCatchPointCustomTieObjModel(keyed, section, TieKind(cut), TieKind(fill), true);
            model.SelectObjectOnNewMousePosition(hinge, SelectionRoadObjType.Point, SearchRadius);
            if (model.FeaturePoint == null)
            {
                throw new CommandException("no node of the section within the pick radius of the location");
            }
            if (offset != null)
            {
                model.ApplyOffset(new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Fixed, NumberArgument(offset))) { Slope = NumberArgument(slope) / 100.0 });
            }
            return SetCustomTie(model);
        }

        private static TieSelectionType TieKind(string word)
        {
            return word == "original" ? TieSelectionType.UseOriginalTie : word == "none" ? TieSelectionType.NoTieSlope : TieSelectionType.KeyInTie;
        }

        /// <summary>The keyed-in side of a custom tie (its grade in percent, rising for a cut, falling for a fill); null for the design's or none.</summary>
        private static IXSectionSlope KeyedTie(string word, double sign, SlopeType type, HingePoint hingePoint, SlopeDirectionType side)
        {
            return TieKind(word) != TieSelectionType.KeyInTie ? null
                : new SingleNodeXSectionSlope(SCS900.Resources.SCS900Strings.Txt_UserDefinedTie, hingePoint, sign * System.Math.Abs(NumberArgument(word)) / 100.0, type, side);
        }

        /// <summary>Makes the custom tie built at the node the working slope; an error when the node has no tie.</summary>
        private static RoadStakeCatchPointCustomTieObjModel SetCustomTie(RoadStakeCatchPointCustomTieObjModel model)
        {
            if (model.WorkingSlope == null)
            {
                throw new CommandException("the node has no tie: give a cut or fill grade");
            }
            model.SetCustomTieSlope(model.WorkingSlope);
            return model;
        }

        private void MoveCustomTie(string[] args)
        {
            RoadStakeCatchPointCustomTieObjModel model = RoadCatch() as RoadStakeCatchPointCustomTieObjModel;
            if (model == null || args.Length != 1 || (args[0] != "next" && args[0] != "prev"))
            {
                throw new CommandException("node takes next or prev, after stake road catch node");
            }
            if (args[0] == "next")
            {
                model.SelectNextObject(SelectionRoadObjType.Point);
            }
            else
            {
                model.SelectPreviousObject(SelectionRoadObjType.Point);
            }
            StartRoadCatch(SetCustomTie(model));
        }

        /// <summary>
        /// CUT FILL [offset H [vertical V|slope S]] [elev Z]: a tie (grades in percent) hinged on
        /// the centre line (at elevation Z), moved across by H (right positive), and up by V or
        /// along the grade S percent.
        /// </summary>
        private RoadStakeHalValCatchPointObjModel HalValTie(IGCXSection section, List<string> words)
        {
            string elevation = TakeWord(words, "elev");
            string offset = TakeWord(words, "offset");
            string vertical = TakeWord(words, "vertical");
            string slope = TakeWord(words, "slope");
            if (words.Count != 2 || (offset == null && (vertical != null || slope != null)) || (vertical != null && slope != null))
            {
                throw new CommandException("stake road catch takes node …, or CUT FILL [offset H [vertical V|slope S]] [elev Z]");
            }
            if (!section.StationLoc.Is3d())
            {
                throw new CommandException("the road has no elevation here for a HAL/VAL tie");
            }
            HingePoint centre = new HingePoint(new NLLocation(0.0, section.StationLoc.z));
            SlopeDirectionType side = offset != null && NumberArgument(offset) < 0.0 ? SlopeDirectionType.Left : SlopeDirectionType.Right;
            RoadStakeHalValCatchPointObjModel model = new RoadStakeHalValCatchPointObjModel(new CutFillXSectionSlope(
                new SingleNodeXSectionSlope(NLSmartString.Empty, centre, -System.Math.Abs(NumberArgument(words[1])) / 100.0, SlopeType.FillSlope, side),
                new SingleNodeXSectionSlope(NLSmartString.Empty, centre, System.Math.Abs(NumberArgument(words[0])) / 100.0, SlopeType.CutSlope, side),
                NLSmartString.Empty, centre, side), section);
            RoadStakeOffsetObject offsetObject = null;
            HorizontalOffset across = offset == null ? null : new HorizontalOffset(StakeHorizontalOffset.Fixed, NumberArgument(offset));
            if (vertical != null)
            {
                offsetObject = new VOffsetBasedRoadStakeOffsetObject(across) { VOffset = NumberArgument(vertical) };
            }
            else if (slope != null)
            {
                offsetObject = new SlopeBasedRoadStakeOffsetObject(across) { Slope = NumberArgument(slope) / 100.0 };
            }
            else if (across != null)
            {
                offsetObject = new RoadStakeOffsetObject(across);
            }
            model.ApplyOffsetAndElevation(offsetObject, elevation == null ? null : new RoadElevationObject(NumberArgument(elevation), true));
            return model;
        }

        /// <summary>Reports the catch point of the position on the working slope, and lets "store" save it.</summary>
        private void RoadCatchPosition(NLLocation position)
        {
            RoadStakeCatchPointObjModel model = RoadCatch();
            model.TopOfStake = topOfStake;
            lastModel = model;
            if (!model.IsPointStakeable(position))
            {
                throw new CommandException(model.WorkingSlope == null ? "pick a slope first (slope N|next|prev|OFFSET ELEV)"
                    : !position.Is3d() ? "the position has no elevation to stake a catch point" : "the road's station is not the section's: stake the catch point again");
            }
            IGCAlignment alignment = MeasureAlongRoad(model, position);
            Named(model, IsEmpty(model.WorkingSlope.Name) ? alignment.FullName : model.WorkingSlope.Name.ToString(), string.Empty);
            PrintReport(model.GenerateReport(position));
            NLLocation catchPoint = model.GetStakeoutLoc(position);
            output.WriteLine("catch point {0}", catchPoint.IsValid() ? PointText(new LocationPoint(catchPoint)) : "none: the slope does not reach the position's level");
            double slopeUsed = model.SlopeUsed(position);
            output.WriteLine("slope used {0}", NLConstants.IsMissingValue(slopeUsed) ? "none" : ValueText(DoubleFormatTypes.Slope, slopeUsed).ToString());
            string roadName = alignment.FullName;
            storeJob = words => StoreWithAttributes(words, model.GetStakedPtAttributes(), model.GetStakedPtAttribute,
                attributes => attributes[PointAttributes.ReferenceLineInfo] = new JOB_REFERENCE_LINE_INFO { wzLineName = roadName });
        }

        /// <summary>The road catch point's section map objects, at the receiver's position.</summary>
        private void PrintRoadCatchXSection()
        {
            if (roadCatch != null && positionJob == (System.Action<NLLocation>)RoadCatchPosition)
            {
                PrintMapObjects(roadCatch.GetXSectionMapObjects(GpsReceiver.Instance.Position, ui));
            }
        }

        /// <summary>Moves the road catch point to the section at the road's new station, with its slope, offset and elevation.</summary>
        private void MoveRoadCatch()
        {
            RoadSelectionModel road = alignmentSelection as RoadSelectionModel;
            if (roadCatch == null || road == null || positionJob != (System.Action<NLLocation>)RoadCatchPosition)
            {
                return;
            }
            // With no slope picked yet, the slopes of the new section are listed to pick from.
            IGCXSection section = RoadStakeSection(road);
            RoadStakeCatchPointObjModel model = roadCatch.WorkingSlope == null ? new RoadStakeCatchPointObjModel(section)
                : (RoadStakeCatchPointObjModel)roadCatch.CreateNewStakeoutRoadModel(section);
            if (model == null)
            {
                roadCatch = null;
                positionJob = null;
                storeJob = null;
                throw new CommandException("the catch point's slope is not in the section here");
            }
            UseOuterSegmentsAsTies(model);
            StartRoadCatch(model);
        }

        /// <summary>The report of a stored road catch point, rebuilt from its stored hinge.</summary>
        private void RoadCatchReport(IGCPoint stored)
        {
            RoadStakeCatchPointObjModel model = new RoadStakeCatchPointObjModel(null);
            lastModel = model;
            PrintReport(model.GenerateReport(stored));
        }
    }
}
