using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The road surface stakeout: the design surface of the selected road's section at its
    /// station, at an offset or wherever the receiver stands across the section.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>The road surface being staked, on the section at the road's station; null before one.</summary>
        private RoadStakeSurfaceObjModel roadSurface;

        /// <summary>At the defined offset, or following the receiver across the section.</summary>
        private StakeIntervalMode roadSurfaceMode;

        /// <summary>
        /// [OFFSET [vertical V|slope S]] [elev Z] [follow]: the surface of a road with templates
        /// from its section, of a road of HAL and VAL only from the centre line's elevation (or Z)
        /// moved out by OFFSET (right positive), then up by V or along the grade S percent.
        /// </summary>
        private void StakeRoadSurface(List<string> words)
        {
            RoadSelectionModel road = RoadSelection();
            bool follow = words.Remove("follow");
            string elevation = TakeWord(words, "elev");
            string vertical = TakeWord(words, "vertical");
            string slope = TakeWord(words, "slope");
            bool halVal = !road.Alignment.IsXSectionDefined;
            if (words.Count > 1 || (words.Count == 0 && (vertical != null || slope != null)) || (vertical != null && slope != null) || (!halVal && (vertical != null || slope != null)))
            {
                throw new CommandException("stake road surface takes [OFFSET [vertical V|slope S]] [elev Z] [follow]; vertical and slope on a road without templates");
            }
            HorizontalOffset across = new HorizontalOffset(follow ? StakeHorizontalOffset.Random : StakeHorizontalOffset.Fixed, words.Count == 1 ? NumberArgument(words[0]) : 0.0);
            // Following the receiver needs an offset object; the HAL/VAL model is given one (0 if none) too.
            RoadStakeOffsetObject offset = vertical != null ? new VOffsetBasedRoadStakeOffsetObject(across) { VOffset = NumberArgument(vertical) }
                : slope != null ? new SlopeBasedRoadStakeOffsetObject(across) { Slope = NumberArgument(slope) / 100.0 }
                : words.Count == 1 || follow || halVal ? new RoadStakeOffsetObject(across) : null;
            RoadElevationObject entered = elevation == null ? null : new RoadElevationObject(NumberArgument(elevation), true);
            IGCXSection section = RoadStakeSection(road);
            roadSurfaceMode = follow ? StakeIntervalMode.StakeoutGPSLoc : StakeIntervalMode.StakeoutInterval;
            StartRoadSurface(halVal ? new RoadStakeHalValSurfaceObjModel(entered, offset, section) : new RoadStakeSurfaceObjModel(entered, offset, section));
        }

        private void StartRoadSurface(RoadStakeSurfaceObjModel model)
        {
            roadSurface = model;
            roadStake = null;
            lastModel = model;
            positionJob = RoadSurfacePosition;
            storeJob = null;
            RoadStakeOffsetObject offset = model.DefinedOffset;
            output.WriteLine("staking the road surface at station {0}, {1}{2}", model.FormatStation(model.WorkingStation.Station),
                roadSurfaceMode == StakeIntervalMode.StakeoutGPSLoc ? "at the receiver's offset" : offset == null ? "on the centre line" : "offset " + ValueText(DoubleFormatTypes.Offset, offset.FixedHorizontalOffset),
                model.DefinedElevation == null ? string.Empty : ", elevation " + ValueText(DoubleFormatTypes.Elevation, model.DefinedElevation.Elevation));
        }

        /// <summary>Reports the road surface staked at the position, and lets "store" save it.</summary>
        private void RoadSurfacePosition(NLLocation position)
        {
            RoadStakeSurfaceObjModel model = roadSurface;
            model.TopOfStake = topOfStake;
            lastModel = model;
            Named(model, RoadSelection().Alignment.FullName, string.Empty);
            if (!model.IsPointStakeable(position))
            {
                throw new CommandException(!position.Is3d() ? "the position has no elevation to stake the road surface"
                    : "the road's station is not the section's: stake the road surface again");
            }
            MeasureAlongRoad(model, position);
            PrintReport(model.GenerateReport(position, roadSurfaceMode));
            storeJob = words => StoreStaked(model, words);
        }

        /// <summary>The road surface stakeout's section map objects, at the receiver's position.</summary>
        private void PrintRoadSurfaceXSection()
        {
            if (roadSurface != null && positionJob == (System.Action<NLLocation>)RoadSurfacePosition)
            {
                PrintMapObjects(roadSurface.GetXSectionMapObjects(GpsReceiver.Instance.Position, ui, roadSurfaceMode));
            }
        }

        /// <summary>Moves the road surface stakeout to the section at the road's new station, with its offset and elevation.</summary>
        private void MoveRoadSurface()
        {
            RoadSelectionModel road = alignmentSelection as RoadSelectionModel;
            if (roadSurface == null || road == null || positionJob != (System.Action<NLLocation>)RoadSurfacePosition)
            {
                return;
            }
            StartRoadSurface((RoadStakeSurfaceObjModel)roadSurface.CreateNewStakeoutSurfaceRoadModel(RoadStakeSection(road)));
        }
    }
}
