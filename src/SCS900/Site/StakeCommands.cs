/*
 * Runs a stakeout cycle through three shared delegates. "stake" picks the design: it sets
 * stakeTarget, a function from a position to a stakeout model, and points positionJob at
 * StakePosition. "at" sets the receiver's position and runs positionJob, which prints a report and
 * leaves a storeJob behind. "store" then runs that storeJob to save a job point, so the order must
 * be stake, at, store; store before any report throws, and a new stake clears storeJob so an older
 * report cannot be stored. "report" rebuilds a stored point's report from its attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The stakeout commands: a design point, line or plane to stake, then the receiver's
    /// positions reported against it.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>The job that reports on each position typed with "at": a stakeout, check, inspection or manhole.</summary>
        private Action<NLLocation> positionJob;

        /// <summary>Stores the last position reported, as its job does; null before there is one.</summary>
        private Action<string[]> storeJob;

        /// <summary>The top of stake typed with the last position, or the "no value" marker.</summary>
        private double topOfStake;

        /// <summary>Builds the stakeout model for a position: the design to stake there.</summary>
        private Func<NLLocation, BaseStakeoutModel> stakeTarget;

        private void AddStakeCommands()
        {
            AddCommand("at", "at E N [Z] [tos T]", "the receiver's position (and the top of stake set there); reports the stakeout", At);
            AddCommand("stake", "stake point|line|plane|surface|slope|catch|feature|custom|segment|road catch|road surface … | stake dual | stake batter [outer]", "what to stake: a point, a line (at an offset), a plane, the design surface, a side slope or its catch point, and its dual stake or batter rails, or a road feature, catch point or surface", Stake);
            AddCommand("store", "store [NAME] [linkdesign]", "saves the staked, checked or inspected position as a job point with its attributes", Store);
            AddCommand("report", "report NAME", "the stakeout report of a stored staked point", StakeReport);
            // The sloping plane's direction is typed and shown as a grid azimuth in radians.
            SettingValue slopeDirection = StakeoutPlaneSettingsArgs.SlopeDirection;
            // The existing setting keeps its list of values, but its getter and setter are
            // replaced so the stored direction passes through NLMath.GridAzimuth both ways.
            settings["SlopeDirection"] = new Setting { Values = settings["SlopeDirection"].Values,
                Get = () => NLMath.GridAzimuth(slopeDirection.DoubleValue).ToString(CultureInfo.InvariantCulture),
                Set = v => slopeDirection.Set(NLMath.GridAzimuth(NumberArgument(v)).ToString("R", CultureInfo.InvariantCulture)) };
        }

        private void Stake(string[] args)
        {
            // Road feature kinds are handled first; StakeSlope then takes slope, catch, dual and
            // batter, and returns true when it handled one.
            if (args.Length > 0 && (args[0] == "feature" || args[0] == "custom" || args[0] == "segment"))
            {
                StakeRoad(args);
                return;
            }
            if (StakeSlope(args))
            {
                return;
            }
            if (args.Length > 1 && args[0] == "road" && args[1] == "catch")
            {
                StakeRoadCatch(args.Skip(2).ToList());
                return;
            }
            if (args.Length > 1 && args[0] == "road" && args[1] == "surface")
            {
                StakeRoadSurface(args.Skip(2).ToList());
                return;
            }
            // surface needs no further word, while every other kind needs at least a name.
            // Example: "stake point" alone has one word and throws.
            if (args.Length < (args.FirstOrDefault() == "surface" ? 1 : 2))
            {
                throw new CommandException("stake takes point P, line LINE [OFFSET], plane level|sloping|three … or surface");
            }
            switch (args[0])
            {
                case "point":
                    IGCPoint point = Point(args[1]);
                    // The point is captured once, so every position is staked against that same
                    // point.
                    stakeTarget = position => Named(new StakeoutPointOrLineDataModel(point, null, false), point.Name, Code(point));
                    output.WriteLine("staking point " + PointText(point));
                    break;
                case "line":
                    StakeLine(args);
                    break;
                case "plane":
                    StakePlane(args.Skip(1).ToArray());
                    break;
                case "surface":
                    StakeSurface();
                    break;
                default:
                    throw new CommandException("stake takes point, line, plane or surface, not " + args[0]);
            }
            // Reached only for point, line, plane and surface. storeJob is cleared so "store"
            // cannot save a report from the previous target, and roadStake is cleared too.
            positionJob = StakePosition;
            storeJob = null;
            roadStake = null;
        }

        /// <summary>Reports the stakeout at the position, and lets "store" save it.</summary>
        private void StakePosition(NLLocation position)
        {
            // A new model is built for each position, because a line's or a plane's design point
            // depends on where the receiver stands.
            BaseStakeoutModel model = stakeTarget(position);
            // This is the top of stake typed with this "at", or the missing marker that At resets
            // it to.
            model.TopOfStake = topOfStake;
            lastModel = model;
            PrintReport(model.GenerateReport(position));
            // The closure keeps this model, so "store" saves the last reported position until the
            // next report replaces it.
            storeJob = args => StoreStaked(model, args);
        }

        private static string Code(IGCPoint point)
        {
            GCJobPoint jobPoint = point as GCJobPoint;
            // A job point's code wins; failing that, the Description attribute if it is a string;
            // failing that, the empty string.
            return (jobPoint != null ? jobPoint.Code : null) ?? point[PointAttributes.Description] as string ?? string.Empty;
        }

        private static BaseStakeoutModel Named(BaseStakeoutModel model, string name, string code)
        {
            // Returns the same model, so callers can wrap a constructor call in it.
            model.StakePtName = NLSmartString.FromFixedText(name);
            model.StakePtCode = NLSmartString.FromFixedText(code);
            return model;
        }

        /// <summary>Stakes a line: at each position, the point of the line abreast of it, at the offset.</summary>
        private void StakeLine(string[] args)
        {
            GCJobPolyline line = Polyline(args[1]);
            // Without an offset word, the line itself is staked.
            double designOffset = args.Length > 2 ? NumberArgument(args[2]) : 0.0;
            IGCAlignment alignment = ReferenceLine(line);
            stakeTarget = position =>
            {
                double offset;
                // Example: with OFFSET 2 and a position at station 50, offset 2.3, the design lies
                // at station 50, offset 2, and the measured offset 2.3 is kept beside it.
                StationPoint abreast = Abreast(alignment, line, position, out offset);
                NLLocation design = alignment.GetOffsetLocToOriginal(abreast.Station, designOffset);
                StakeoutPointOrLineDataModel model = new StakeoutPointOrLineDataModel(new LocationPoint(design), design, true);
                model.DesignStation = abreast.Station;
                model.DesignOffset = designOffset;
                model.MeasuredStation = abreast.Station;
                model.MeasuredOffset = offset;
                return Named(model, line.Name, string.Empty);
            };
            output.WriteLine("staking line {0}: {1}", line.Name, line.Path);
        }

        /// <summary>Makes the job line the reference line that stakeout and checks report stations against.</summary>
        private static IGCAlignment ReferenceLine(GCJobPolyline line)
        {
            // Overwrites the global reference alignment, which other stakeouts and checks read as
            // well.
            GlobalData.ReferenceAlignment = new SCS900PolyAlignment(line);
            GlobalData.ReferenceLineType = PolylineType.RefIsReferenceLine;
            return GlobalData.ReferenceAlignment;
        }

        /// <summary>The station point of the line abreast of the position, and the position's offset.</summary>
        private static StationPoint Abreast(IGCAlignment alignment, GCJobPolyline line, NLLocation position, out double offset)
        {
            StationPoint abreast;
            // When no station and offset can be found for the position, the position is refused.
            if (!alignment.GetStationOffsetOfPoint(position, out abreast, out offset, false))
            {
                throw new CommandException("the position is not abreast of line " + line.Name);
            }
            return abreast;
        }

        /// <summary>Stakes a plane: at each position, the plane's elevation there.</summary>
        private void StakePlane(string[] args)
        {
            // SetPlane writes the plane settings before any position is staked.
            SetPlane(args);
            stakeTarget = position =>
            {
                // A model built with no point serves only to compute the design elevation at the
                // position's easting and northing.
                double elevation = new StakeoutPlaneDataModel(null).GetDesignElevation(position);
                // The design point sits straight above or below the position, at the plane's
                // elevation.
                return Named(new StakeoutPlaneDataModel(new LocationPoint(new NLLocation(position.x, position.y, elevation))), "plane", string.Empty);
            };
            output.WriteLine("staking a {0} plane", args[0]);
        }

        /// <summary>Sets the design plane of the words: level Z, sloping P AZIMUTH GRADE [LEFT RIGHT] or three P1 P2 P3.</summary>
        private void SetPlane(string[] args)
        {
            // Each form is chosen by its first word and word count: level takes 2 words, sloping 4
            // or 6, and three 4; anything else throws.
            if (args[0] == "level" && args.Length == 2)
            {
                StakeoutPlaneSettingsArgs.PlaneType.Set(((int)CurrentPlaneType.Level).ToString());
                StakeoutPlaneSettingsArgs.PlaneElevation.Set(NumberArgument(args[1]).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (args[0] == "sloping" && (args.Length == 4 || args.Length == 6))
            {
                // The point name is looked up before any plane setting is written.
                Point(args[1]);
                StakeoutPlaneSettingsArgs.PlaneType.Set(((int)CurrentPlaneType.Sloping).ToString());
                StakeoutPlaneSettingsArgs.OriginalPoint.Set(args[1]);
                StakeoutPlaneSettingsArgs.SlopeDirection.Set(AzimuthArgument(args[2]).ToString("R", CultureInfo.InvariantCulture));
                StakeoutPlaneSettingsArgs.SlopeGrade.Set(Grade(args[3]));
                // Without LEFT and RIGHT, both cross slopes are set to 0.
                StakeoutPlaneSettingsArgs.CrossSlopeLeft.Set(args.Length == 6 ? Grade(args[4]) : "0");
                StakeoutPlaneSettingsArgs.CrossSlopeRight.Set(args.Length == 6 ? Grade(args[5]) : "0");
            }
            else if (args[0] == "three" && args.Length == 4)
            {
                // All three names are looked up before any setting is written.
                Point(args[1]);
                Point(args[2]);
                Point(args[3]);
                StakeoutPlaneSettingsArgs.PlaneType.Set(((int)CurrentPlaneType.ThreePoint).ToString());
                StakeoutPlaneSettingsArgs.PlaneFirstPoint.Set(args[1]);
                StakeoutPlaneSettingsArgs.PlaneSecondPoint.Set(args[2]);
                StakeoutPlaneSettingsArgs.PlaneThirdPoint.Set(args[3]);
            }
            else
            {
                throw new CommandException("a plane is level Z, sloping P AZIMUTH GRADE% [LEFT% RIGHT%] or three P1 P2 P3");
            }
        }

        /// <summary>A grade typed in percent, as rise over run.</summary>
        private static string Grade(string percent)
        {
            // Example: "2.5" becomes "0.025". The round-trip format keeps every digit, and the
            // invariant culture keeps the decimal point whatever the locale.
            return (NumberArgument(percent) / 100.0).ToString("R", CultureInfo.InvariantCulture);
        }

        private void At(string[] args)
        {
            List<string> words = args.ToList();
            // Reset on each "at", so a top of stake never carries over to a position typed without
            // one.
            topOfStake = NLConstants.NL_MISSING_DOUBLE;
            int tos = words.IndexOf("tos");
            if (tos >= 0)
            {
                // tos and its value must be the last two words. Example: "at 100 200 50 tos 51.2"
                // leaves 100 200 50 and sets the top of stake to 51.2.
                if (tos + 2 != words.Count)
                {
                    throw new CommandException("tos takes the elevation of the top of the stake, last");
                }
                topOfStake = NumberArgument(words[tos + 1]);
                words.RemoveRange(tos, 2);
            }
            if (words.Count < 2 || words.Count > 3)
            {
                throw new CommandException("at takes an easting, a northing and an elevation if known");
            }
            NLLocation position = new NLLocation(NumberArgument(words[0]), NumberArgument(words[1]),
                words.Count == 3 ? NumberArgument(words[2]) : NLConstants.NL_MISSING_DOUBLE);
            // The receiver's position is set before the job runs, so StoredPoint later saves this
            // position.
            GpsReceiver.Instance.SetPosition(position);
            // With no job, the position is only echoed back.
            if (positionJob == null)
            {
                output.WriteLine("position " + PointText(new LocationPoint(position)));
                return;
            }
            positionJob(position);
        }

        private void Store(string[] args)
        {
            if (storeJob == null)
            {
                throw new CommandException("stake, check or inspect something and report a position first");
            }
            storeJob(args);
        }

        /// <summary>A new job point at the receiver's position, named as the words say (or by the next free number).</summary>
        private IGCPoint StoredPoint(string[] args)
        {
            if (args.Length > 1)
            {
                throw new CommandException("store takes a point name or none");
            }
            // The point is placed at the receiver's position from the last "at", not at the
            // design.
            return db.CreateJobPoint(GpsReceiver.Instance.Position, args.Length == 1 ? args[0] : db.GetNextAvailablePointName());
        }

        /// <summary>Saves the position as a job point with the attributes that were reported for it.</summary>
        private void StoreWithAttributes(string[] args, IEnumerator<ShapeAttribute> reported, Func<ShapeAttribute, object> value, Action<IShapeAttributeMap> more)
        {
            IGCPoint point = StoredPoint(args);
            IShapeAttributeMap attributes = db.CreateAttributeMap(point);
            // Each reported attribute is copied with the value the value function gives for it;
            // more then adds any extra attributes before the point is written and the job saved.
            while (reported.MoveNext())
            {
                attributes[reported.Current] = value(reported.Current);
            }
            more(attributes);
            db.SetAttributeValues(point, attributes);
            db.Save();
            output.WriteLine("stored " + PointText(point));
        }

        private void StoreStaked(BaseStakeoutModel model, string[] args)
        {
            // A staked point needs no extra attributes.
            StoreWithAttributes(args, model.GetStakedPtAttributes(), model.GetStakedPtAttribute, attributes => { });
        }

        /// <summary>Rebuilds the report of a stored staked point from its attributes.</summary>
        private void StakeReport(string[] args)
        {
            if (args.Length != 1)
            {
                throw new CommandException("report takes a stored point");
            }
            IGCPoint stored = Point(args[0]);
            // The checks run in order: a road catch point first, then a road feature, then a plain
            // staked point.
            if (stored[PointAttributes.HingePoint] != null && stored[PointAttributes.ReferenceLineInfo] != null)
            {
                RoadCatchReport(stored);
                return;
            }
            if (stored[PointAttributes.RoadFeature] != null)
            {
                RoadFeatureReport(stored);
                return;
            }
            // A plain staked point needs both its design point and its cut or fill attribute.
            if (stored[PointAttributes.DesignPoint] == null || stored[PointAttributes.CutFill] == null)
            {
                throw new CommandException("point " + args[0] + " was not staked");
            }
            JOB_DESIGN_POINT design = (JOB_DESIGN_POINT)stored[PointAttributes.DesignPoint];
            NLLocation designLocation = new NLLocation(design.dDesignE, design.dDesignN, design.dDesignElv);
            // The design point is looked up by its stored name; if no point has that name, a bare
            // point at the stored design location is used instead.
            IGCPoint designPoint = db.GetPointByName(design.wzDesignPointName) ?? (IGCPoint)new LocationPoint(designLocation);
            // A surface model is built when surface info was stored; otherwise a point model,
            // treated as a line when a station and offset were stored.
            BaseStakeoutModel model = stored[PointAttributes.DesignSurfaceInfo] != null ? new StakeoutSurfaceDataModel(designPoint)
                : (BaseStakeoutModel)new StakeoutPointOrLineDataModel(designPoint, designLocation, stored[PointAttributes.DesignStationOffset] != null);
            Named(model, design.wzDesignPointName, stored[PointAttributes.Description] as string ?? string.Empty);
            lastModel = model;
            // The report is generated from the stored point rather than from a live position.
            PrintReport(model.GenerateReport(stored));
        }
    }
}
