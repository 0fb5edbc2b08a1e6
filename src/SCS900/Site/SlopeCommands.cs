using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using StakeType = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType;
using RailType = Brimeto.SCS900.DataModel.BatterRailStakeCatchPointModel.BatterRailStakeType;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// Side slope staking: the hinge of a side slope, its catch point, and a catch point's dual
    /// stake or batter rails, as kinds of the stake command.
    /// </summary>
    public partial class CommandShell
    {
        private void AddSlopeCommands()
        {
            MainMapClass.theGUISettings = ui.GetGUISettings();
            string[] methods = Enum.GetNames(typeof(StakeType));
            AddSetting("StakeMethod", string.Join("|", methods), () => StakeoutCatchPointSettingWorkflowArgs.StakeMethod.ToString(), v =>
            {
                if (!methods.Contains(v))
                {
                    throw new CommandException("StakeMethod is " + string.Join(", ", methods) + ", not " + v);
                }
                StakeoutCatchPointSettingWorkflowArgs.StakeMethod = (StakeType)Enum.Parse(typeof(StakeType), v);
            });
        }

        /// <summary>
        /// Stakes a side slope (slope), its catch point (catch), or the dual stake or batter rails
        /// of the catch point last reported; false for the other kinds of stake.
        /// </summary>
        private bool StakeSlope(string[] args)
        {
            string kind = args.Length > 0 ? args[0] : null;
            if (kind == "dual" || kind == "batter")
            {
                StakeMultiple(args);
                return true;
            }
            if (kind != "slope" && kind != "catch")
            {
                return false;
            }
            Func<NLLocation, BaseStakeoutModel> slope = args.Length > 1 && args[1] == "point" ? SlopeFromPoint(args) : SlopeFromLine(args);
            stakeTarget = position =>
            {
                if (!position.Is3d())
                {
                    throw new CommandException("a side slope is staked at a position with an elevation");
                }
                return slope(position);
            };
            positionJob = StakePosition;
            storeJob = null;
            return true;
        }

        /// <summary>stake slope|catch LINE left|right CUT FILL [OFFSET]: the hinge abreast of each position, on the line or at the offset from it.</summary>
        private Func<NLLocation, BaseStakeoutModel> SlopeFromLine(string[] args)
        {
            if (args.Length != 5 && args.Length != 6)
            {
                throw new CommandException("stake " + args[0] + " takes LINE left|right CUT% FILL% [OFFSET] or point P AZIMUTH CUT% FILL%");
            }
            GCJobPolyline line = Polyline(args[1]);
            SlopeDirectionType side = Choose(args[2], "left", SlopeDirectionType.Left, "right", SlopeDirectionType.Right);
            double cut = SideSlopeGrade(args[3]);
            double fill = -SideSlopeGrade(args[4]);
            double hingeOffset = args.Length == 6 ? NumberArgument(args[5]) : 0.0;
            double outward = side == SlopeDirectionType.Left ? -1.0 : 1.0;
            IGCAlignment alignment = ReferenceLine(line);
            output.WriteLine("staking the {0} slope of line {1}: cut {2}, fill {3}", args[2], line.Name, args[3], args[4]);
            return position =>
            {
                double offset;
                StationPoint abreast = Abreast(alignment, line, position, out offset);
                NLLocation hinge = alignment.GetOffsetLocToOriginal(abreast.Station, hingeOffset);
                if (!hinge.Is3d())
                {
                    throw new CommandException("line " + line.Name + " has no elevation for the hinge");
                }
                double hingeAzimuth = hinge.Azimuth(alignment.GetOffsetLocToOriginal(abreast.Station, hingeOffset + outward));
                StakeoutPointLine slope = new StakeoutPointLine(abreast.Point, hinge, hingeAzimuth, side, cut, fill, position.z);
                StakeoutSideSlopeDataModel model = SideSlopeModel(args[0], slope, new LocationPoint(hinge), true);
                model.DesignStation = abreast.Station;
                model.DesignOffset = hingeOffset + outward * hinge.Inverse(model.GetStakeoutLoc(position));
                model.MeasuredStation = abreast.Station;
                model.MeasuredOffset = offset;
                return Named(model, line.Name, string.Empty);
            };
        }

        /// <summary>stake slope|catch point P AZIMUTH CUT FILL: the hinge at the point, the slope running out on the azimuth.</summary>
        private Func<NLLocation, BaseStakeoutModel> SlopeFromPoint(string[] args)
        {
            if (args.Length != 6)
            {
                throw new CommandException("stake " + args[0] + " point takes P AZIMUTH CUT% FILL%");
            }
            IGCPoint point = Point(args[2]);
            NLLocation hinge = point.Location;
            if (!hinge.Is3d())
            {
                throw new CommandException("point " + point.Name + " has no elevation for the hinge");
            }
            double hingeAzimuth = AzimuthArgument(args[3]);
            double cut = SideSlopeGrade(args[4]);
            double fill = -SideSlopeGrade(args[5]);
            output.WriteLine("staking the slope from point {0}: cut {1}, fill {2}", point.Name, args[4], args[5]);
            return position => Named(SideSlopeModel(args[0],
                new StakeoutPointLine(hinge, hinge, hingeAzimuth, SlopeDirectionType.Right, cut, fill, position.z), point, false),
                point.Name, Code(point));
        }

        private static StakeoutSideSlopeDataModel SideSlopeModel(string kind, StakeoutPointLine slope, IGCPoint hinge, bool isLine)
        {
            return kind == "catch" ? new StakeoutCatchPointModel(slope, hinge, isLine) : new StakeoutSideSlopeDataModel(slope, hinge, isLine);
        }

        /// <summary>A side slope's grade typed in percent, as a ratio; a level slope never meets the ground.</summary>
        private static double SideSlopeGrade(string percent)
        {
            double grade = Math.Abs(NumberArgument(percent)) / 100.0;
            if (grade == 0.0)
            {
                throw new CommandException("a level slope meets no ground: give a grade");
            }
            return grade;
        }

        /// <summary>
        /// stake dual | stake batter [outer]: the catch point last reported (or last marked), marked
        /// by a stake beyond it or by batter rails; each position is then reported against that
        /// stake or rail.
        /// </summary>
        private void StakeMultiple(string[] args)
        {
            // The catch point last reported, or the one the last dual stake or batter rails marked.
            BaseMultiStakeCatchPointModel marked = lastModel as BaseMultiStakeCatchPointModel;
            IStakeoutCatchPointModel catchModel = (marked != null ? marked.RefCatchPointModel : lastModel) as IStakeoutCatchPointModel;
            // A road catch point is reported once a position is staked on its section's slope.
            BaseRoadStakeObjModel roadModel = catchModel as BaseRoadStakeObjModel;
            if (catchModel == null || roadModel != null && (roadModel.WorkingXSection == null || roadModel.GetStakedPtAttribute(PointAttributes.DesignPoint) == null))
            {
                throw new CommandException("stake catch and report the catch point's position first");
            }
            if (args.Length > (args[0] == "batter" ? 2 : 1) || (args.Length == 2 && args[1] != "outer"))
            {
                throw new CommandException("stake takes dual, or batter [outer]");
            }
            NLLocation measured = marked != null ? marked.MeasuredCatchPointLocation : GpsReceiver.Instance.Position;
            // A road's tie is held in its section's coordinates; a side slope's from its hinge.
            IXSectionPlane plane = roadModel != null ? roadModel.WorkingXSection.XSectionPlane
                : new CPBasedXSectionPlane(catchModel.HingeLocation, catchModel.HingeAzimuth, catchModel.WorkingSlope.IsLeftDirection());
            if (args[0] == "dual")
            {
                DualStakeCatchPointModel dual = new DualStakeCatchPointModel(catchModel, measured, plane);
                positionJob = position => MultiStakePosition(dual, catchModel, position);
                positionJob(measured);
                output.WriteLine("stake " + PointText(new LocationPoint(dual.StakingLocation)));
                return;
            }
            BatterRailStakeCatchPointModel rails = new BatterRailStakeCatchPointModel(catchModel, measured, plane);
            if (!rails.CalculateCatchPointLocation(measured) || !rails.CalculateRailLocations(NLLocation.GetInvalidLoc(), catchModel.HingeAzimuth))
            {
                throw new CommandException("no batter rails at this catch point");
            }
            foreach (RailType rail in new[] { RailType.InnerRail, RailType.OuterRail })
            {
                rails.ChangeRailState(rail);
                output.WriteLine("{0} rail {1}", rail == RailType.InnerRail ? "inner" : "outer", PointText(new LocationPoint(rails.StakingLocation)));
            }
            rails.ChangeRailState(args.Length == 2 ? RailType.OuterRail : RailType.InnerRail);
            lastModel = rails;
            storeJob = null;
            positionJob = position =>
            {
                bool placed = rails.CalculateRailLocations(position, catchModel.HingeAzimuth);
                try
                {
                    if (!placed)
                    {
                        throw new CommandException("no rail abreast of this position");
                    }
                    MultiStakePosition(rails, catchModel, position);
                }
                finally
                {
                    rails.RestorePreviousState();
                }
            };
        }

        /// <summary>Reports the position against the stake or rail; "store" then keeps the catch point's attributes and logs the stakes.</summary>
        private void MultiStakePosition(BaseMultiStakeCatchPointModel model, IStakeoutCatchPointModel catchModel, NLLocation position)
        {
            if (!position.Is3d())
            {
                throw new CommandException("a catch point's stake is set at a position with an elevation");
            }
            ((BaseStakeoutModel)catchModel).TopOfStake = topOfStake;
            lastModel = model;
            PrintReport(model.GenerateReport(position));
            storeJob = args =>
            {
                catchModel.GenerateStakePtAttributes(model);
                StoreStaked((BaseStakeoutModel)catchModel, args);
                Report log = new Report();
                model.GenerateExtraLogInformation(log);
                PrintReport(log);
            };
        }
    }
}
