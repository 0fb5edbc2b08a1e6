/*
 * Registers the surface commands and runs them against the job database `db`. planesurface turns
 * its words into plane settings through SetPlane, builds a generator for the plane type and writes
 * a TTM file beside the job. design makes such a file the job's design, and JobDesign hands it to
 * volume and to StakeSurface, which installs the `stakeTarget` delegate. volume and contours drive
 * computation models and print their results, keeping the model in `lastModel` for later commands.
 * Long runs go through Cancellable, which hooks Ctrl+C only while they run; the generator reads
 * IsCancelled through the cancel-event interface, with `this` passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The surface commands: plane surfaces, the design surface, volumes, contours and surface
    /// stakeout.
    /// </summary>
    public partial class CommandShell : IPlaneSurfaceGenerationCancelEvent
    {
        /// <summary>True once Ctrl+C was pressed during the long computation running.</summary>
        public bool IsCancelled { get; private set; }

        private void AddSurfaceCommands()
        {
            AddCommand("planesurface", "planesurface FILE level Z | sloping P AZIMUTH GRADE [LEFT RIGHT] | three P1 P2 P3 [centre E N]",
                "plane surface: writes the plane, offset by PlaneOffsetType and PlaneOffsetValue, as a 4 km square TTM file beside the job", PlaneSurface);
            AddCommand("design", "design FILE", "design surface: the TTM file beside the job becomes the job's design surface", Design);
            AddCommand("volume", "volume stockpile|elevation Z|design LINE… [offset V] [factor F] [close]",
                "compute volume: cut and fill inside the boundary lines, against their own surface, an elevation or the design", Volume);
            AddCommand("contours", "contours [INTERVAL]", "contours of the job's points and breaklines: the minimum interval, the edges and contours", Contours);
        }

        /// <summary>Runs a long computation; Ctrl+C meanwhile cancels it (through cancel, when given) rather than ending the program.</summary>
        private T Cancellable<T>(Func<T> run, Action cancel)
        {
            // Reset on every run, so a Ctrl+C from an earlier computation does not cancel this
            // one.
            IsCancelled = false;
            ConsoleCancelEventHandler handler = (sender, e) =>
            {
                // Marking the event cancelled keeps the process alive; otherwise Ctrl+C would end
                // the program instead of stopping the computation.
                e.Cancel = true;
                IsCancelled = true;
                // PlaneSurface passes no callback, so its generator can only learn of a cancel by
                // reading IsCancelled.
                if (cancel != null)
                {
                    cancel();
                }
            };
            Console.CancelKeyPress += handler;
            try
            {
                return run();
            }
            finally
            {
                // Detached even when run throws, so handlers don't pile up across commands and
                // Ctrl+C outside a computation behaves normally again.
                Console.CancelKeyPress -= handler;
            }
        }

        private void PlaneSurface(string[] args)
        {
            // args[0] is the file name; only the plane words after it are parsed and edited here.
            List<string> words = args.Skip(1).ToList();
            int centre = words.IndexOf("centre");
            NLLocation at = null;
            if (centre >= 0)
            {
                // "centre E N" must be the last three words: for FILE three P1 P2 P3 centre 100
                // 200, words has 7 entries, centre is at 4 and 4 + 3 = 7.
                if (centre + 3 != words.Count)
                {
                    throw new CommandException("centre takes an easting and a northing, last");
                }
                at = new NLLocation(NumberArgument(words[centre + 1]), NumberArgument(words[centre + 2]));
                // Removed so SetPlane sees only the plane specification.
                words.RemoveRange(centre, 3);
            }
            // The shortest plane specification is two words, such as level 12.5.
            if (words.Count < 2)
            {
                throw new CommandException("planesurface takes a file and level Z, sloping P AZIMUTH GRADE [LEFT RIGHT] or three P1 P2 P3");
            }
            // The switch below reads the plane back from StakeoutPlaneSettingsArgs after this
            // call.
            SetPlane(words.ToArray());
            // Extents of every job point go to the generator; the error below ties an invalid
            // centre to a job without points.
            NLExtents extents = new NLExtents();
            foreach (GCJobPoint point in db.Points)
            {
                extents.AddPoint(point.Location);
            }
            SurfaceOffsetType offsetType = (SurfaceOffsetType)StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue;
            double offset = StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue;
            IPlaneSurfaceGenerator generator;
            // The default branch covers the three-point plane and any other plane type value.
            switch ((CurrentPlaneType)StakeoutPlaneSettingsArgs.PlaneType.IntValue)
            {
                case CurrentPlaneType.Level:
                    generator = new LevelPlaneSurfaceGenerator(extents, StakeoutPlaneSettingsArgs.PlaneElevation.DoubleValue, offsetType, offset);
                    break;
                case CurrentPlaneType.Sloping:
                    // Stored point names are resolved to job points for their locations.
                    generator = new SlopingPlaneSurfaceGenerator(extents, Point(StakeoutPlaneSettingsArgs.OriginalPoint.StringValue).Location,
                        StakeoutPlaneSettingsArgs.SlopeDirection.DoubleValue, StakeoutPlaneSettingsArgs.SlopeGrade.DoubleValue,
                        StakeoutPlaneSettingsArgs.CrossSlopeLeft.DoubleValue, StakeoutPlaneSettingsArgs.CrossSlopeRight.DoubleValue, offsetType, offset);
                    break;
                default:
                    generator = new ThreePointPlaneSurfaceGenerator(extents, Point(StakeoutPlaneSettingsArgs.PlaneFirstPoint.StringValue).Location,
                        Point(StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue).Location, Point(StakeoutPlaneSettingsArgs.PlaneThirdPoint.StringValue).Location,
                        offsetType, offset);
                    break;
            }
            if (at != null)
            {
                // The argument order is northing, then easting, while `at` was built as (E, N).
                generator.SetCenterCoordinate(at.y, at.x);
            }
            if (!generator.IsCenterLocValid)
            {
                throw new CommandException("the job has no points to centre the surface on: add centre E N");
            }
            NLSmartString error = null;
            // args[0] is still the file name, since only the `words` copy was edited.
            string path = db.PathBesideJob(args[0]);
            // A false result with no error text means the save was cancelled.
            if (!Cancellable(() => generator.SaveSurfaceToTTM(path, this, out error), null))
            {
                throw new CommandException(error == null ? "cancelled" : error.ToString());
            }
            output.WriteLine("plane surface saved to " + args[0]);
        }

        private void Design(string[] args)
        {
            if (args.Length != 1)
            {
                throw new CommandException("design takes a TTM file beside the job");
            }
            TTMDesignSurface design = new TTMDesignSurface(db.PathBesideJob(args[0]));
            // The job stores the name given, not the full path, and is saved at once.
            db.DesignFile = args[0];
            db.Save();
            NLExtents extents;
            design.GetDesignExtents(out extents);
            output.WriteLine("design surface {0}: E {1} to {2}, N {3} to {4}", design.GetDesignName(),
                ValueText(DoubleFormatTypes.Easting, extents.Left), ValueText(DoubleFormatTypes.Easting, extents.Right),
                ValueText(DoubleFormatTypes.Northing, extents.Bottom), ValueText(DoubleFormatTypes.Northing, extents.Top));
        }

        /// <summary>The design surface of the job.</summary>
        private TTMDesignSurface JobDesign()
        {
            // A design that is not a TTM surface, such as a road, gets its own message pointing to
            // road stakeout; no design at all gets another.
            IDesignSurface selected = db.GetDesignSurface();
            TTMDesignSurface design = selected as TTMDesignSurface;
            if (selected != null && design == null)
            {
                throw new CommandException("the job's design is the road " + selected.GetDesignName() + ": stake road surface stakes it");
            }
            if (design == null)
            {
                throw new CommandException("the job has no design surface: design FILE sets one");
            }
            return design;
        }

        private void Volume(string[] args)
        {
            // The kind comes first, followed by at least one more word; stockpile leaves
            // CurrentVolumeType as the model's constructor set it.
            if (args.Length < 2 || (args[0] != "stockpile" && args[0] != "elevation" && args[0] != "design"))
            {
                throw new CommandException("volume takes stockpile, elevation Z or design, then the boundary lines [offset V] [factor F] [close]");
            }
            ComputeVolumeModel model = new ComputeVolumeModel(db.FileName);
            int next = 1;
            if (args[0] == "elevation")
            {
                model.CurrentVolumeType = VOLCOMP_TYPE.VC_MEASURED_ELEVATION;
                // elevation consumes args[1], so boundary names start at args[2].
                model.Elevation = NumberArgument(args[next++]);
            }
            else if (args[0] == "design")
            {
                TTMDesignSurface design = JobDesign();
                model.CurrentVolumeType = VOLCOMP_TYPE.VC_MEASURED_DESIGN;
                model.DesignSurface = design;
                model.DesignTTMFile = design.FileName;
            }
            bool close = false;
            List<GCJobPolyline> boundaries = new List<GCJobPolyline>();
            // close may appear anywhere. offset and factor take the next word. Any other word, or
            // offset or factor as the last word, is a polyline name. Example: design A offset 0.5
            // B close gives boundaries A and B, offset 0.5 and close true.
            for (; next < args.Length; next++)
            {
                if (args[next] == "close")
                {
                    close = true;
                }
                else if ((args[next] == "offset" || args[next] == "factor") && next + 1 < args.Length)
                {
                    double value = NumberArgument(args[next + 1]);
                    // The post-increment steps onto the value, and the loop's own increment moves
                    // past it.
                    if (args[next++] == "offset")
                    {
                        model.VerticalDesignOffset = value;
                    }
                    else
                    {
                        model.ScaleFactor = value;
                    }
                }
                else
                {
                    boundaries.Add(Polyline(args[next]));
                }
            }
            model.RoadTMContext = db.GetRoadDoc().ContextId;
            // Open boundary lines are closed or refused according to the close flag; the question
            // and the answer are echoed.
            model.OnCloseLineRequest += question =>
            {
                output.WriteLine("{0}: {1}", question, close ? "yes" : "no");
                return close;
            };
            // The job is saved after each line the model closes.
            model.OnAfterCloseLine += db.Save;
            lastModel = model;
            try
            {
                foreach (GCJobPolyline boundary in boundaries)
                {
                    NLSmartString error;
                    // With no error text, the message reports the line as open.
                    if (!model.AddNewLine(boundary, out error))
                    {
                        throw new CommandException(error != null ? error.ToString() : "line " + boundary.Name + " is open: close closes it");
                    }
                }
                NLSmartString note;
                // False makes the note an error; true with a note prints it as a warning and
                // continues.
                if (!model.VerifyReportData(out note))
                {
                    throw new CommandException((note ?? NLSmartString.Empty).ToString());
                }
                if (note != null)
                {
                    output.WriteLine("note: " + note);
                }
                // Ctrl+C calls CancelReportGeneration. A null report means failure or
                // cancellation, told apart by the last error message.
                Report report = Cancellable(model.GenerateReport, model.CancelReportGeneration);
                if (report == null)
                {
                    throw new CommandException(model.GetLastReportErrorMsg() == null ? "cancelled" : model.GetLastReportErrorMsg().ToString());
                }
                PrintReport(report);
            }
            finally
            {
                // Disposed on every path, including the exceptions thrown above.
                model.Dispose();
            }
        }

        private void Contours(string[] args)
        {
            if (args.Length > 1)
            {
                throw new CommandException("contours takes the interval or none");
            }
            GenerateContoursModel model = new GenerateContoursModel();
            lastModel = model;
            NLSmartString error;
            // GenerateContours must run first: it sets MinDistInterval, which is read just below.
            if (!model.GenerateContours(out error))
            {
                throw new CommandException(error != null ? error.ToString() : "the surface could not be read back");
            }
            output.WriteLine("minimum interval: " + ValueText(DoubleFormatTypes.Distance, model.MinDistInterval));
            // With no argument the interval is the minimum; a typed interval is used as given,
            // without being compared to the minimum here.
            model.DistInterval = args.Length == 1 ? DistanceArgument(args[0]) : model.MinDistInterval;
            List<IMapPolyLine> lines = new List<IMapPolyLine>();
            model.GenerateSurfaceInPlanView(lines);
            foreach (IMapPolyLine line in lines)
            {
                output.WriteLine(MapTextRenderer.Describe(line));
            }
        }

        /// <summary>Stakes the design surface: at each position, its elevation there, offset by the SurfaceOffset settings.</summary>
        private void StakeSurface()
        {
            // The design is resolved once, when staking starts, and captured by the delegate.
            TTMDesignSurface design = JobDesign();
            stakeTarget = position =>
            {
                double elevation;
                double slope;
                if (!design.GetElevationAndSlope(position, out elevation, out slope))
                {
                    throw new CommandException("the position is off the design surface " + design.GetDesignName());
                }
                // The offset settings are read on every call, so changes between positions take
                // effect.
                double offset = MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue;
                // A non-vertical offset is measured square to the surface, so its vertical share
                // grows with slope: at slope 0.5 and offset 0.2, 0.2 × √1.25 ≈ 0.224 is added.
                elevation += (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue == SurfaceOffsetType.Vertical ? offset : offset * Math.Sqrt(1.0 + slope * slope);
                return Named(new StakeoutSurfaceDataModel(new LocationPoint(new NLLocation(position.x, position.y, elevation))), design.GetDesignName(), string.Empty);
            };
            output.WriteLine("staking design surface " + design.GetDesignName());
        }
    }
}
