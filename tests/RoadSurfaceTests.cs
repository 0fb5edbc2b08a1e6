/*
 * Runs road surface stakeout jobs through ShellRun.Run and checks the design elevation, the
 * deviation, the cross-section or map drawing, and the attributes saved with stored points. Road M
 * has templates, so the surface comes from its section. Road H has only HAL and VAL, so offsets
 * there take a cross slope or a vertical offset from the centre line. Tests that change the static
 * subgrade setting restore it in finally blocks.
 */
using System.IO;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The road surface stakeout jobs through the shell: on road M running north from (1000, 2000)
    /// at 1 % from elevation 100, template T (EP 3.5 m at -2 % each side, SH 1.5 m at -4 % right),
    /// where at station 50 the centre line is at 100.5 and each EP at 100.43; and on road H, of HAL
    /// and VAL only, running east from (500, 500) level at 100.
    /// </summary>
    public class RoadSurfaceTests
    {
        /// <summary>
        /// Road H runs east, so station s lies at E 500 + s and an offset o to the right lies at N
        /// 500 - o.
        /// </summary>
        private const string Job = "hal M pob 0 1000 2000\nhal M line 0 200\nval M 0 100\nval M 200 102\n"
            + "template T left EP 3.5 -2 cut 50 fill 50\ntemplate T right EP 3.5 -2 SH 1.5 -4 cut 50 fill 50\ntemplatestation M 0 T\n"
            + "hal H pob 0 500 500\nhal H line 90 100\nval H 0 100\n";

        [Fact]
        public void SurfaceAtAnOffsetTwelveCentimetresBelowIsAFillInTolerance()
        {
            // Stake surface is refused because the job's design is a road. The position 0.12 m
            // below the EP's 100.43 is a fill. In the cross section, the red line is the design
            // from the centre line to the EP, and the green line runs from the ground up to the
            // design.
            string output = ShellRun.Run(Job, "road M\nstake surface\nstation 50\nstake road surface 3.5\nat 1003.5 2050 100.31\nstore S1\nxsection");
            Assert.Contains("error: the job's design is the road M: stake road surface stakes it", output);
            Assert.Contains("Stake Location In Tolerance\n  Point Name: M\n  Stake Data\n    Station: 50.000\n    Offset: 3.500\n    Ground Elev: 100.310\n    Design Elev: 100.430", output);
            Assert.Contains("  Deviation From Design\n    Horz Dist: 0.000\n    Fill: 0.120\n  Staked Station: 50.000\n  Staked Offset: 3.500", output);
            Assert.Contains("line (0.000, 100.500) to (3.500, 100.430) width 2 Red\nline (3.500, 100.310) to (3.500, 100.430) width 2 LightGreen", output);
            Assert.Contains("attribute point S1 DesignStationOffset dStation=50 dOffset=3.5\n", File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName));
        }

        [Fact]
        public void NegativeSubgradeLowersTheTemplateSection()
        {
            // A subgrade of -0.3 lowers the EP's 100.43 to 100.13.
            StakeoutRoadSettingWorkflowArgs.RoadSubgrade.Set("-0.3");
            try
            {
                Assert.Contains("Design Elev: 100.130", ShellRun.Run(Job, "road M\nstation 50\nstake road surface 3.5\nat 1003.5 2050 100"));
            }
            finally
            {
                StakeoutRoadSettingWorkflowArgs.RoadSubgrade.Set("0");
            }
        }

        [Fact]
        public void FollowingTheReceiverStakesAndStoresTheDesignAtItsOffset()
        {
            // Follow takes the receiver's offset of 2 m, where the -2 % grade gives 100.5 - 0.04 =
            // 100.46. The 0.01 m north of the section is the horizontal distance, and the ground
            // at 100.5 is a 0.04 cut. The stored offset is written as 1.99999.
            string output = ShellRun.Run(Job, "road M\nstation 50\nstake road surface follow\nat 1002 2050.01 100.5\nstore S2\nmap");
            Assert.Contains("Offset: 2.000\n    Ground Elev: 100.500\n    Design Elev: 100.460", output);
            Assert.Contains("Horz Dist: 0.010\n    Cut: 0.040", output);
            Assert.Contains("point (1002.000, 2050.000) width 5 LightGreen selected", output);
            Assert.Contains("attribute point S2 DesignStationOffset dStation=50 dOffset=1.99999", File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName));
        }

        [Fact]
        public void HalValRoadStakesOutAlongTheCrossSlopeByTheVerticalOffsetOrAtTheEnteredElevation()
        {
            string output;
            try
            {
                // At station 10 an offset of 4 at -2 % puts the design 0.08 m below the level 100,
                // at 99.92 and N 496. An offset of -4 puts it at N 504. A vertical offset of -0.3
                // gives 99.7. With a subgrade of -0.2, the entered 101 becomes 100.8, and the
                // cross slope runs from a centre line at 99.8, giving 99.72.
                output = ShellRun.Run(Job, "road H\nstation 10\nstake road surface 4 slope -2\nat 510 496 99.9\n"
                    + "stake road surface -4 slope -2\nat 510 504 99.9\nstake road surface 4 vertical -0.3\nat 510 496 99.9\nxsection\n"
                    + "set RoadSubgrade -0.2\nstake road surface elev 101\nat 510 500 100.8\nstore S9\nstake road surface 4 slope -2\nat 510 496 99.5");
            }
            finally
            {
                // The subgrade is static and is set back before the assertions run, so a failing
                // assertion cannot leave it changed.
                StakeoutRoadSettingWorkflowArgs.RoadSubgrade.Set("0");
            }
            Assert.Contains("Offset: 4.000\n    Ground Elev: 99.900\n    Design Elev: 99.920", output);
            Assert.Contains("Offset: -4.000\n    Ground Elev: 99.900\n    Design Elev: 99.920", output);
            Assert.Contains("Design Elev: 99.700", output);
            Assert.Contains("line (4.000, 99.700) to (0.000, 99.700) width 4 Red selected\nline (0.000, 99.700) to (0.000, 100.000) width 4 Red selected", output);
            Assert.Contains("Offset: 0.000\n    Ground Elev: 100.800\n    Design Elev: 100.800", output);
            // The subgrade lowers the centre line that the cross slope runs from.
            Assert.Contains("Ground Elev: 99.500\n    Design Elev: 99.720", output);
            // With a subgrade the stored point names the road it was staked on, and the vertical offset.
            Assert.Contains("attribute point S9 DesignSurfaceInfo wzDesignName=H dDesignOffset=-0.2 eDesignOffsetType=JOB_OFFSET_TYPE_VERTICAL", File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName));
        }

        [Fact]
        public void NextStationKeepsTheOffsetAndTheEnteredElevation()
        {
            // Station next moves to 60 and keeps both the 3.5 offset and the entered 120. The
            // position at N 2060 is on the section, so the horizontal distance is 0.
            string output = ShellRun.Run(Job, "road M\nstation 50\nstake road surface 3.5 elev 120\nat 1003.5 2050 100.5\nstation next\nat 1003.5 2060 119.9");
            Assert.Contains("staking the road surface at station 60.000, offset 3.500, elevation 120.000", output);
            // The entered elevation replaces the design's only: the plan point stays on the section.
            Assert.Contains("Station: 60.000\n    Offset: 3.500\n    Ground Elev: 119.900\n    Design Elev: 120.000\n  Deviation From Design\n    Horz Dist: 0.000", output);
        }

        [Fact]
        public void WithoutAnOffsetTheCentreLineIsStaked()
        {
            // With no offset, the centre line at 100.5 is staked, and the position is 0.02 m off
            // it and 0.1 m above it. Slope is refused because M has templates. The later at
            // without an elevation cannot stake the surface.
            string output = ShellRun.Run(Job, "road M\nstation 50\nstake road surface\nat 1000.02 2050 100.6\nstake road surface 3 slope 2\nat 1000 2050");
            Assert.Contains("on the centre line", output);
            Assert.Contains("Station: 50.000\n    Ground Elev: 100.600\n    Design Elev: 100.500\n  Deviation From Design\n    Horz Dist: 0.020\n    Cut: 0.100", output);
            Assert.Contains("error: stake road surface takes [OFFSET [vertical V|slope S]] [elev Z] [follow]; vertical and slope on a road without templates", output);
            Assert.Contains("error: the position has no elevation to stake the road surface", output);
        }

        [Fact]
        public void HalValRoadWithoutFollowStakesItsOffsetWhereverTheReceiverStands()
        {
            // The design point is at E 510, N 496. The receiver at (520, 490) is √(10² + 6²) =
            // 11.662 m away. With follow, the offset becomes the receiver's 10 while the station
            // stays at 10, which leaves the 10 m along the road.
            string output = ShellRun.Run(Job, "road H\nstation 10\nstake road surface 4\nat 520 490 99\nstake road surface 4 follow\nat 520 490 99");
            Assert.Contains("Offset: 4.000\n    Ground Elev: 99.000\n    Design Elev: 100.000\n  Deviation From Design\n    Horz Dist: 11.662", output);
            Assert.Contains("Offset: 10.000\n    Ground Elev: 99.000\n    Design Elev: 100.000\n  Deviation From Design\n    Horz Dist: 10.000", output);
        }
    }
}
