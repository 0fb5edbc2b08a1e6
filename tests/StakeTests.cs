/*
 * Each test stakes a point, line or plane of the job through ShellRun and checks the report text.
 * One test also reopens the job file to read the stored points' attributes back. L runs north from
 * A to B and then east to C, so its stations and offsets can be read straight off the coordinates.
 */
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stakeout jobs through the shell, with the positions typed for the receiver stand-in.
    /// </summary>
    public class StakeTests
    {
        /// <summary>
        /// A carries the code KERB. L runs 100 m north and then 100 m east, falling from 20 to 15
        /// on its second leg.
        /// </summary>
        private const string Job = "point A 100 200 10 KERB\npoint B 100 300 20\npoint C 200 300 15\nline L A B C\n";

        [Fact]
        public void PointStakedWithinToleranceReportsCut()
        {
            // 0.03 off is inside the horizontal tolerance, while 0.06 in the next test is outside
            // it. The shot's 0.2 above A's 10 is a cut.
            string output = ShellRun.Run(Job, "stake point A\nat 100.03 200 10.2");
            Assert.Contains("Stake Location In Tolerance", output);
            Assert.Contains("Point Code: KERB", output);
            Assert.Contains("Horz Dist: 0.030", output);
            Assert.Contains("Cut: 0.200", output);
            Assert.Contains("diagram 96x96", output);
        }

        [Fact]
        public void PointOutOfToleranceWithFillAndTopOfStake()
        {
            StakeoutSettingArgs.StakePlacement.Set("1");
            try
            {
                // 9.8 is 0.2 below A, a fill. The typed top of stake, 10.5, is 0.5 above the
                // design.
                string output = ShellRun.Run(Job, "stake point A\nat 100.06 200 9.8 tos 10.5");
                Assert.Contains("Stake Location Out Of Tolerance", output);
                Assert.Contains("Fill: 0.200", output);
                Assert.Contains("Top Of Stake: 10.500", output);
                Assert.Contains("Stake Marking: 0.500 (Cut -0.200)", output);
            }
            finally
            {
                StakeoutSettingArgs.StakePlacement.Set("0");
            }
        }

        [Fact]
        public void PositionWithoutElevationHasNoCutOrFillButAReferenceStation()
        {
            // Alignment L runs north through A, so a shot 0.03 east is 0.03 off it even without an
            // elevation.
            string output = ShellRun.Run(Job, "alignment L\nstake point A\nat 100.03 200");
            Assert.Contains("Ground Elev: ?", output);
            Assert.Contains("Fill: ?", output);
            Assert.Contains("Ref Line Offset: 0.030", output);
        }

        [Fact]
        public void StoredStakedPointKeepsItsReportInTheJobFile()
        {
            ShellRun.Run(Job, "stake point A\nat 100.03 200 10.2\nstore S1\nstake line L\nat 95 250 15.5\nstore S2");
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // Reopening the saved file checks that the stored attributes reached it.
            db.Open(db.FileName);
            Assert.Equal(jobReportTolerance.STAKEOUT_IN, ((JOB_CUTFILL_TOLERANCE)db.GetPointByName("S1")[PointAttributes.CutFillTolerances]).eTolerance);
            // S2, at E 95, is 5 m left of the northward leg A-B.
            Assert.Equal(-5, ((JOB_STATIONOFFSET)db.GetPointByName("S2")[PointAttributes.MeasuredStationOffset]).dOffset, 9);
            // The second run starts from the saved job text, so the reports can come only from
            // what was written.
            string output = ShellRun.Run(System.IO.File.ReadAllText(db.FileName), "report S1\nreport S2\nreport A");
            Assert.Contains("Point Name: S1", output);
            Assert.Contains("Cut: 0.200", output);
            Assert.Contains("Staked Offset: -5.000", output);
            Assert.Contains("error: point A was not staked", output);
        }

        [Fact]
        public void LineStakeReportsStationAndOffset()
        {
            // At E 150 N 305 the shot is 50 m along the second leg, so its station is 100 + 50 =
            // 150, and it lies 5 m north, left of that eastward leg. The design elevation is
            // halfway from 20 to 15, that is 17.5, which is 3.5 above the shot's 14.
            string output = ShellRun.Run(Job, "stake line L\nat 150 305 14\nstake line L 2\nat 95 250 15");
            Assert.Contains("Design Station: 150.000", output);
            Assert.Contains("Staked Offset: -5.000", output);
            Assert.Contains("Design Elev: 17.500", output);
            Assert.Contains("Fill: 3.500", output);
            // Horz Dist 7.000 equals the shot's 5 m left of A-B plus the 2.
            Assert.Contains("Horz Dist: 7.000", output);
        }

        [Fact]
        public void PlanesGiveTheirElevationAtThePosition()
        {
            // On the sloping plane, two shots 10 m north of A and 10 m apart in easting differ by
            // 0.2, and their mean of 11.0 is 1.0 above A's 10. The plane through A, B and C falls
            // 0.05 per metre east and rises 0.1 per metre north. At E 150 N 250 it therefore reads
            // 10 - 2.5 + 5 = 12.5, which is 3.5 below the shot's 16.
            string output = ShellRun.Run(Job, "stake plane level 12\nat 5 5 12.4\nstake plane sloping A 0 10 -2 2\nat 95 210 11\nat 105 210 11\n"
                + "stake plane three A B C\nat 150 250 16");
            Assert.Contains("Design Elev: 12.000", output);
            Assert.Contains("Design Elev: 10.900", output);
            Assert.Contains("Design Elev: 11.100", output);
            Assert.Contains("Design Elev: 12.500", output);
            Assert.Contains("Cut: 3.500", output);
        }
    }
}
