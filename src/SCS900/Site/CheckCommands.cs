/*
 * Implements checks of positions against a job point or line, and inspections of utility nodes and
 * pipes against their design criteria. Check and Inspect compute nothing at once. Each clears
 * storeJob and installs a positionJob closure that builds and prints a report for every position
 * handed to it. After a report is printed, that closure arms storeJob, so a later store records
 * the most recently reported position. The measured dictionary is filled by the measure command
 * and read again by the inspection closure at each position. Stored inspections go through
 * CheckJobPointSaver, which also updates planMap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The check and inspection commands: checks of points and lines, inspections of utility
    /// nodes and pipes against their criteria, and manhole measurement.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>The values typed for an inspection's criteria, by name.</summary>
        private readonly Dictionary<string, double> measured = new Dictionary<string, double>();

        /// <summary>The plan map that storing an inspection point updates.</summary>
        private readonly PlanMap planMap = new PlanMap();

        /// <summary>The inspection in progress.</summary>
        private InspectBaseDataModel activeInspection;

        /// <summary>
        /// These names are the only keys measure accepts. Their order fixes the order in the usage
        /// text and the error text.
        /// </summary>
        private static readonly string[] measuredNames = { "rim", "slope", "diameter", "bearing", "distance", "length", "width" };

        private void AddCheckCommands()
        {
            AddCommand("check", "check point P | check line LINE", "what to check the positions against", Check);
            AddCommand("inspect", "inspect NODE | inspect PIPE", "inspects a utility node or pipe of the design against its criteria", Inspect);
            AddCommand("measure", "measure [" + string.Join("|", measuredNames) + " VALUE|-]", "a value measured for the inspection (slope in percent, bearing in degrees); alone, lists them", Measure);
            AddCommand("manhole", "manhole concentric|eccentric|box|boxeccentric", "measures a manhole from shots of its outer edge or box corners, then its cover", Manhole);
        }

        private void Check(string[] args)
        {
            if (args.Length != 2 || (args[0] != "point" && args[0] != "line"))
            {
                throw new CommandException("check takes point P or line LINE");
            }
            // The target turns a position into a fresh check model. For a point the position is
            // not used. For a line the model is built from the point on the line abreast of the
            // position.
            Func<NLLocation, CheckPointOrLineDataModel> target;
            if (args[0] == "point")
            {
                IGCPoint point = Point(args[1]);
                target = position => new CheckPointOrLineDataModel(point, null, false);
                output.WriteLine("checking point " + PointText(point));
            }
            else
            {
                GCJobPolyline line = Polyline(args[1]);
                IGCAlignment alignment = ReferenceLine(line);
                target = position =>
                {
                    double offset;
                    StationPoint abreast = Abreast(alignment, line, position, out offset);
                    CheckPointOrLineDataModel model = new CheckPointOrLineDataModel(new LocationPoint(abreast.Point), abreast.Point, true);
                    model.DesignStation = abreast.Station;
                    // The design point lies on the line itself, so its offset is 0. The measured
                    // offset is the position's distance off the line at the same station. A
                    // position 1.2 off the line at station 50 gives design 50/0 and measured
                    // 50/1.2.
                    model.DesignOffset = 0.0;
                    model.MeasuredStation = abreast.Station;
                    model.MeasuredOffset = offset;
                    model.CheckLine = line;
                    return model;
                };
                output.WriteLine("checking line {0}: {1}", line.Name, line.Path);
            }
            string name = args[1];
            // Only a point check carries a feature code; a line check stores an empty code.
            string code = args[0] == "point" ? Code(Point(name)) : string.Empty;
            // Clearing storeJob means a store before the first new position cannot save the
            // previous check's model.
            storeJob = null;
            // For each position the closure builds a new model, reports it against the horizontal
            // tolerance from the check settings, and makes it lastModel.
            positionJob = position =>
            {
                CheckPointOrLineDataModel model = target(position);
                model.CheckPtName = NLSmartString.FromFixedText(name);
                model.CheckPtCode = NLSmartString.FromFixedText(code);
                lastModel = model;
                PrintReport(model.GenerateReport(position, CheckSettingArgs.HorizontalTolerance.DoubleValue));
                // The stored point takes the model's checked-point attributes. Its record type is
                // replaced by the model's record type and subtype, with a precision type from the
                // receiver's current device data.
                storeJob = words => StoreWithAttributes(words, model.GetCheckedPtAttributes(), model.GetCheckedPtAttribute,
                    attributes => attributes[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(model.GetRecType(), model.GetSubType(),
                        AddPointToDBWorkflow.GetPrecisionType(GpsReceiver.Instance.DeviceData)));
            };
        }

        private void Measure(string[] args)
        {
            // With no arguments the stored values are listed, and nothing changes.
            if (args.Length == 0)
            {
                foreach (KeyValuePair<string, double> value in measured)
                {
                    output.WriteLine("{0} = {1}", value.Key, value.Value.ToString(CultureInfo.InvariantCulture));
                }
                return;
            }
            if (args.Length != 2 || !measuredNames.Contains(args[0]))
            {
                throw new CommandException("measure takes one of " + string.Join(", ", measuredNames) + " and a value, or - to clear it");
            }
            // "-" removes the value. Any other word replaces it. Values stay until they are
            // cleared, so they apply to every later inspection position.
            if (args[1] == "-")
            {
                measured.Remove(args[0]);
            }
            else
            {
                measured[args[0]] = NumberArgument(args[1]);
            }
        }

        private double? Measured(string name, double scale)
        {
            double value;
            // A name that was never measured gives null rather than 0. Otherwise the value is
            // scaled: slope 2 gives 0.02, and bearing 90 gives π/2.
            return measured.TryGetValue(name, out value) ? value * scale : (double?)null;
        }

        private void Inspect(string[] args)
        {
            if (args.Length != 1)
            {
                throw new CommandException("inspect takes a node or pipe of the utility design");
            }
            GCVclDocument design = db.VclDocument;
            IGCUtilityObject inspected = design.GetUtilityObject(args[0]);
            if (inspected == null)
            {
                throw new CommandException("no node or pipe named " + args[0]);
            }
            // The object is treated as a pipe when it is an IGCUtilityLinePolyline, and as a node
            // otherwise. This choice picks both the data model and the check point built for each
            // position.
            IGCUtilityLinePolyline pipe = inspected as IGCUtilityLinePolyline;
            activeInspection = pipe != null
                ? (InspectBaseDataModel)new InspectLineDataModel(design, db, null)
                : new InspectPointDataModel(design, db, null);
            db.InspectionDataManager.ActiveObject = inspected;
            output.WriteLine("inspecting {0} {1}: {2} criteria", inspected.DisplayObjectTypeString, args[0], inspected.InspectionCollection.Count());
            storeJob = null;
            positionJob = position =>
            {
                // A pipe's check point is recomputed for each position at the point abreast of it.
                // A node's check point is always the node.
                IGCCheckPoint checkPoint = pipe != null ? PipeCheckPoint(pipe, position) : new NodeCheckPoint((IGCUtilityNodePoint)inspected, null, Guid.Empty, Guid.Empty);
                CheckReportDataModel report = new CheckReportDataModel(checkPoint.Name ?? args[0], checkPoint.Location, false);
                report.MeasuredLocation = new CheckMeasurement(position, CheckMeasurementType.GNSSRecorded, null, null);
                report.RimElevation = Measured("rim", 1.0);
                report.PipeMeasuredSlope = Measured("slope", 0.01);
                report.MeasuredDiameter = Measured("diameter", 1.0);
                double? bearing = Measured("bearing", Math.PI / 180.0);
                // The bearing, already in radians, is converted with GridAzimuth before it goes
                // into the report.
                report.MeasuredBearingToEntrance = bearing.HasValue ? NLMath.GridAzimuth(bearing.Value) : (double?)null;
                report.MeasuredDistanceToEntrance = Measured("distance", 1.0);
                report.MeasuredLength = Measured("length", 1.0);
                report.MeasuredWidth = Measured("width", 1.0);
                // The inspection passes only if no criterion is out of tolerance. Any other
                // tolerance state counts as a pass, and an object with no criteria passes.
                bool passed = true;
                foreach (IGCInspectionDesignCriterion criterion in checkPoint.InspectionCollection)
                {
                    ICheckReportCriterion reported = report.GenerateReportCriterion(criterion);
                    // The result is written onto the design criterion object itself, so it is
                    // still there when the store reads the collection.
                    criterion.PassedInspection = reported.ToleranceState != CheckToleranceStates.OutOfTolerance;
                    passed &= criterion.PassedInspection;
                    output.WriteLine("  " + report.BuildCriteriaText(reported));
                }
                output.WriteLine(passed ? "inspection passed" : "inspection failed");
                // The armed store captures this check point, the pass result and the position.
                storeJob = words => StoreInspection(checkPoint, pipe != null, passed, position, words);
            };
        }

        /// <summary>The check point of a pipe: the point of the pipe abreast of the position.</summary>
        private static IGCCheckPoint PipeCheckPoint(IGCUtilityLinePolyline pipe, NLLocation position)
        {
            StationPoint abreast;
            double offset;
            // The pipe is wrapped as an alignment to find the station abreast of the position. The
            // offset it returns is not used.
            if (!new SCS900PolyAlignment(pipe).GetStationOffsetOfPoint(position, out abreast, out offset, false))
            {
                throw new CommandException("the position is not abreast of pipe " + pipe.Name);
            }
            return new LinePtCheckPoint(pipe, new LocationPoint(abreast.Point));
        }

        /// <summary>Saves the inspection point with its results through the check point saver.</summary>
        private void StoreInspection(IGCCheckPoint checkPoint, bool isPipe, bool passed, NLLocation position, string[] args)
        {
            List<string> words = args.ToList();
            // Remove returns whether "linkdesign" was among the words and takes it out of the
            // list, so it may appear anywhere.
            bool linkDesign = words.Remove("linkdesign");
            IGCUtilityObject inspected = checkPoint.OriginalObject;
            // The design point's name is used when it has one; otherwise the name is taken from
            // the inspected polyline.
            string objectName = ((IGCPoint)checkPoint.DesignPoint).Name ?? ((IGCPolyline)inspected).Name;
            CheckJobPointSaver saver = new CheckJobPointSaver(checkPoint);
            // One remaining word names the new point; with none, the next available name is used.
            // Two or more words, or a name that already exists, are refused.
            saver.CheckedPointName = words.Count == 1 ? words[0] : db.GetNextAvailablePointName();
            if (words.Count > 1 || db.GetPointByName(saver.CheckedPointName) != null)
            {
                throw new CommandException("store takes a new point name or none, and linkdesign");
            }
            saver.CheckedPointDescription = inspected.DisplayObjectTypeString.ToString();
            // The design point's name is the object name with "_D" appended, passed through
            // GetNextAvailablePointName.
            saver.CheckDesignPointName = db.GetNextAvailablePointName(objectName + "_D");
            saver.MeasuredPointRecType = jobPointRecType.jobCheckedRec;
            saver.MeasuredPointSubType = isPipe ? jobPointSubType.JOB_CHECK_LINE : jobPointSubType.JOB_CHECK_POINT;
            saver.ReportPassed = passed;
            saver.DesignCriteria = checkPoint.InspectionCollection.ToArray();
            saver.MeasuredLocation = position;
            saver.MeasuredLocationRawData = GpsReceiver.Instance.DeviceData;
            saver.ShouldStoreInspectionResults = true;
            // Each store gets a new result id, so storing the same inspection twice records two
            // results.
            saver.ResultId = Guid.NewGuid();
            saver.CheckReportType = checkPoint.InspectionCollectionGuid;
            // A design point is created only when "linkdesign" was given. It is placed at the
            // check point's design location.
            saver.ShouldCreateCheckDesignPoint = linkDesign;
            saver.CheckDesignPointLocation = checkPoint.Location;
            saver.FeatureType = isPipe ? FEATURE_TYPE.FEATURE_LINE : FEATURE_TYPE.FEATURE_POINT;
            saver.MeasurementType = jobInspectionMeasureType.jobInspectionMeasureGNSS;
            saver.NetworkName = inspected.NetworkTypeString.ToString();
            saver.StructureName = objectName;
            saver.StructureType = inspected.DisplayObjectTypeString.ToString();
            saver.RunName = string.Empty;
            // SavePoint is given the UI and the plan map; the database is saved only after it
            // returns.
            IGCPoint point = saver.SavePoint(ui, planMap);
            db.Save();
            output.WriteLine("stored " + PointText(point) + (linkDesign ? "  design point " + saver.CheckDesignPointName : string.Empty));
        }
    }
}
