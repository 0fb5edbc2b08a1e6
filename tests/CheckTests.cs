/*
 * Runs the check, inspection and manhole commands through ShellRun and reads stored results back
 * from the reopened job file; one fact drives CheckReportDataModel directly. The criterion records
 * give the tolerances, and a "-" in the design field leaves the design value to the node or pipe.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The check and inspection jobs through the shell, on a job with a line and a utility
    /// design of two manholes and a pipe between them.
    /// </summary>
    public class CheckTests
    {
        private const string Job = "point A 100 200 10 KERB\npoint B 100 300 20\nline L A B\n"
            + "node MH1 500 500 20 Manhole\nnode MH2 500 560 19.4\npipe P1 MH1 MH2 0.3\n"
            + "criterion MH1 elevation - 0.05\ncriterion MH1 rim 20.1 0.02\ncriterion P1 slope - 0.002\n";

        /// <summary>
        /// Reopens the job file by its own name so the type is read back from what the shell saved,
        /// then casts the point's RecordType attribute.
        /// </summary>
        private static JOB_POINT_RECORD_TYPE RecordType(string point)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            db.Open(db.FileName);
            return (JOB_POINT_RECORD_TYPE)db.GetPointByName(point)[PointAttributes.RecordType];
        }

        [Fact]
        public void CheckedPointInToleranceIsStoredAsAPointCheck()
        {
            string output = ShellRun.Run(Job, "check point A\nat 100.02 200 10.1\nstore C1");
            Assert.Contains("Check Loc In Tolerance", output);
            Assert.Contains("Horz Dist: 0.020", output);
            Assert.Equal(jobPointSubType.JOB_CHECK_POINT, RecordType("C1").SubType);
        }

        [Fact]
        public void CheckedLineReportsStationAndOffsetAndIsStoredAsALineCheck()
        {
            string output = ShellRun.Run(Job, "check line L\nat 103 250 15.2\nstore C2");
            Assert.Contains("Checked Loc Out Of Tol", output);
            // (103, 250) lies 50 m up L from A (100, 200) and 3 m to its right.
            Assert.Contains("Checked Station: 50.000", output);
            Assert.Contains("Checked Offset: 3.000", output);
            Assert.Equal(jobPointSubType.JOB_CHECK_LINE, RecordType("C2").SubType);
        }

        [Fact]
        public void NodeInspectionStoresItsCriteriaResults()
        {
            string output = ShellRun.Run(Job, "inspect MH1\nat 500.03 500 20.04\nmeasure rim 20.15\nat 500.03 500 20.04\nstore I1 linkdesign\nreport I1");
            Assert.Contains("error: point I1 was not staked", output);
            // Before the rim is measured the rim criterion shows N A; the elevation design 20.000
            // is MH1's own Z.
            Assert.Contains("Rim of MH1? Design: 20.100 m ±0.020 m Measured: N A\n", output.Replace("\r", ""));
            Assert.Contains("Elevation of MH1? Design: 20.000 m ±0.050 m Measured: 20.040 m In Tolerance", output);
            // Rim 20.15 misses 20.1 by 0.05, beyond ±0.02, so the whole inspection fails.
            Assert.Contains("Measured: 20.150 m Out Of Tol", output);
            Assert.Contains("inspection failed", output);

            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            db.Open(db.FileName);
            IGCPoint stored = db.GetPointByName("I1");
            Assert.Equal(jobInspectionResultType.jobInspectionResultTypeFail, ((JOB_INSPECTION_RESULT_GROUP)stored[PointAttributes.InspectionResultGroup]).eInspectionResult);
            JOB_INSPECTION_RESULT[] results = (JOB_INSPECTION_RESULT[])stored[PointAttributes.InspectionCritieraResults];
            // Results follow the criteria's order in the job: elevation passes, rim fails.
            Assert.Equal(jobInspectionResultType.jobInspectionResultTypePass, results[0].eInspectionResult);
            Assert.Equal(jobInspectionResultType.jobInspectionResultTypeFail, results[1].eInspectionResult);
            // With linkdesign the stored point carries the inspection ID of MH1's design point,
            // which the job keeps as MH1_D.
            Assert.Equal(((JOB_INSPECTION_ID)db.GetPointByName("MH1_D")[PointAttributes.InspectionID]).gInspectionID,
                ((JOB_INSPECTION_INFO)stored[PointAttributes.InspectionInfo]).gInspectionDesignPointID);
        }

        [Fact]
        public void PipeInspectionChecksTheSlopeAbreastOfThePosition()
        {
            string output = ShellRun.Run(Job, "inspect P1\nmeasure slope -1.5\nat 500.1 530 19.72\nstore\nat 500 600 19");
            // The design slope is (19.4 − 20) / 60 = −1%, shown as −1:100, and 0.002 as ±1:500;
            // the entered −1.5 is a percentage, −1:66.667, off by 0.005.
            Assert.Contains("Slope of P1? Design: -1:100.000 ±1:500.000 Measured: -1:66.667 Out Of Tol", output);
            Assert.Contains("stored 1  E 500.100", output);
            // N 600 lies beyond MH2 at N 560.
            Assert.Contains("error: the position is not abreast of pipe P1", output);
        }

        [Fact]
        public void MovingTheMeasurementAlongYRaisesTheYFlag()
        {
            CheckReportDataModel model = new CheckReportDataModel("MH1", new NLLocation(0, 0, 0), false);
            model.MeasuredLocation = new CheckMeasurement(new NLLocation(1, 2, 3), CheckMeasurementType.GNSSRecorded, null, null);
            // Subscribing after the first set means only the second change is seen; only y
            // differs, so the flags are Y alone.
            MeasureChangeFlags changed = 0;
            model.MeasuredLocationChanged += flags => changed = flags;
            model.MeasuredLocation = new CheckMeasurement(new NLLocation(1, 5, 3), CheckMeasurementType.GNSSRecorded, null, null);
            Assert.Equal(MeasureChangeFlags.Y, changed);
        }

        [Fact]
        public void ConcentricManholeFromThreeCoverShots()
        {
            string output = ShellRun.Run(Job, "manhole concentric\nat 10 0 5\nat 0 10 5.1\nat -10 0 5.2\nmanhole concentric\nat 0 0 1\nat 1 1 1\nat 2 2 1");
            // The three shots lie on a 10 m circle about (0, 0), and Z 5.1 equals the mean of 5,
            // 5.1 and 5.2.
            Assert.Contains("cover centre E 0.000  N 0.000  Z 5.100", output);
            Assert.Contains("cover radius 10.000 m", output);
            // (0, 0), (1, 1) and (2, 2) lie on one line, so no circle passes through them.
            Assert.Contains("error: the cover shots lie in one line", output);
        }

        [Fact]
        public void EccentricManholeGivesTheBearingToItsEntrance()
        {
            string output = ShellRun.Run(Job, "manhole eccentric\nat 1 0 5\nat 0 1 5\nat -1 0 5\nat 0.5 0.3 5.3\nat 0.3 0.5 5.3\nat 0.5 0.7 5.3\nmanhole box\nat 0 0 5\nat 2 0 5\nat 2 1 5");
            Assert.Contains("manhole radius 1.000 m", output);
            // The first three shots give the 1 m manhole about (0, 0); the raised three lie on a
            // circle about (0.5, 0.5), which is 0.707 m away at a bearing of 45°.
            Assert.Contains("bearing to entrance 45°00'00\"", output);
            Assert.Contains("distance to entrance 0.707 m", output);
            Assert.Contains("\norientation ", output);
            // The box's first side, (0, 0) to (2, 0), runs east, matching the 90° orientation.
            Assert.Contains("box 2.000 m by 1.000 m, orientation 90°00'00\"", output);
        }
    }
}
