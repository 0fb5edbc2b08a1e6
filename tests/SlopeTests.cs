/*
 * Each test runs slope stakeout commands through ShellRun on hinge line L and reads the shell's
 * reports. L runs north from H1 to H2, so a right slope lies east of it and its offset is the
 * easting less 1000. stake catch comes before stake dual and stake batter, which work from the
 * catch point it reports. Tests that change stake placement or catch point settings put them back
 * in finally, since ShellRun resets only the formatters and the alignment.
 */
using Brimeto.SCS900.Framework.WorkflowArgs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Side slopes, catch points, dual stakes and batter rails through the shell: a right slope of
    /// 50% cut and fill from a level hinge line at elevation 100, offsets and rail widths of 1.
    /// </summary>
    public class SlopeTests
    {
        /// <summary>
        /// F1 and F2 carry no elevations, so FLAT cannot give a hinge height.
        /// </summary>
        private const string Job = "point H1 1000 1000 100\npoint H2 1000 1100 100\nline L H1 H2\n"
            + "point F1 0 0\npoint F2 0 100\nline FLAT F1 F2\n";

        /// <summary>
        /// At offset 4 the ground is 2 m above the hinge, exactly on the 50% cut slope, so this
        /// shot is the catch point.
        /// </summary>
        private const string CatchPoint = "stake catch L right 50 50\nat 1004 1050 102\n";

        [Fact]
        public void SideSlopeStakesTheHingeWithTheCutSlope()
        {
            // The first shot stands 2 m above the hinge, so the cut slope applies. The second is
            // taken from H1 on bearing 90 (east); it lies 4 m out and 2 m below, so the fill slope
            // applies.
            string output = ShellRun.Run(Job, "stake slope L right 50 50\nat 1006 1050 102\nstake slope point H1 90 50 50\nat 1004 1000 98");
            Assert.Contains("Cut Slope: 50.00%", output);
            Assert.Contains("Design Elev: 100.000", output);
            // Design Elev and Cut compare the shot with the hinge itself: 102 - 100 = 2.
            Assert.Contains("Cut: 2.000", output);
            Assert.Contains("Origin Bearing: 90°00'00\"", output);
            Assert.Contains("Fill Slope: 50.00%", output);
            Assert.Contains("Horiz Offset: 4.000", output);
        }

        [Fact]
        public void CatchPointAtTheReceiversHeightIsStored()
        {
            // At offset 6 the 50% slope would be at 103 while the ground is at 102, so the first
            // shot misses the catch point. The second, at offset 4, meets it.
            string output = ShellRun.Run(Job, "stake catch L right 50 50\nat 1006 1050 102\nat 1004 1050 102\nstore S1\nreport S1");
            int outside = output.IndexOf("Stake Location Out Of Tolerance");
            Assert.True(outside >= 0 && output.IndexOf("Stake Location In Tolerance") > outside);
            Assert.Contains("Top of slope 50.00%", output);
            Assert.Contains("Design Offset: 4.000", output);
            // This block comes from the first shot: 6 m out and 2 m up gives 2 / 6 = 33.33%,
            // flatter than the 50% design slope.
            Assert.Contains("Catch Point to Hinge Point\n    Horiz Offset: 6.000\n    V Offset: -2.000\n    Slope: 33.33%", output);
            Assert.Contains("stored S1  E 1004.000  N 1050.000  Z 102.000", output);
            // The search starts at the store line, so it reads the stored point's report.
            Assert.Contains("Staked Offset: 4.000", output.Substring(output.IndexOf("stored S1")));
        }

        [Fact]
        public void FillCatchPointIsAtTheToeWithItsNail()
        {
            // The settings belong to the program and outlive the run, so finally puts them back
            // for the next test.
            StakeoutSettingArgs.StakePlacement.Set("1");
            try
            {
                // Left of L, at 996, the shot is 4 m out and 2 m below the hinge. That puts it on
                // the 50% fill slope, at the toe.
                string output = ShellRun.Run(Job, "set StakeMethod VerticalSingle\nset StakeCPSingleVOffsetToNail 0.3\n"
                    + "stake catch L left 50 50\nat 996 1050 98 tos 99");
                Assert.Contains("Toe of slope 50.00%", output);
                Assert.Contains("Design Offset: -4.000", output);
                Assert.Contains("Nail Elev: 98.000", output);
                // Nail Height is the typed top of stake, 99, less the 98 nail elevation.
                Assert.Contains("Nail Height: 1.000", output);
            }
            finally
            {
                StakeoutCatchPointSettingWorkflowArgs.StakeMethod = StakeoutCatchPointSettingWorkflowArgs.StakeType.None;
                StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.Set("0");
                StakeoutSettingArgs.StakePlacement.Set("0");
            }
        }

        [Fact]
        public void DualStakeStandsBeyondTheCatchPoint()
        {
            // The reference stake stands 1 m beyond the catch point (offset 4), at E 1005 and the
            // catch point's Z 102. The shot is 1.020 out from the catch point and 0.5 above it.
            string output = ShellRun.Run(Job, CatchPoint + "stake dual\nat 1005.02 1050 102.5\nstore D1");
            Assert.Contains("stake E 1005.000  N 1050.000  Z 102.000", output);
            Assert.Contains("Measurement To Catch Pt\n    Horiz Offset: 1.020\n    V Offset: -0.500", output);
            Assert.Contains("stored D1", output);
            Assert.Contains("Lat Offset To Ref Stake: 1.000 m", output);
            Assert.Contains("Lateral Offset To Ref Stake: 1.020", output);
        }

        [Fact]
        public void BatterRailsGiveTheGuideNailHeight()
        {
            StakeoutSettingArgs.StakePlacement.Set("1");
            try
            {
                // The inner rail is 1 m beyond the catch point, at offset 5, and the outer rail
                // another 1 m out, at offset 6. On the 50% slope they sit at 100 + 2.5 and 100 +
                // 3.
                string output = ShellRun.Run(Job, CatchPoint + "stake batter\nat 1005 1050 102 tos 103\nstake batter outer\nat 1006.5 1050 103 tos 103.5");
                Assert.Contains("inner rail E 1005.000  N 1050.000  Z 102.500\nouter rail E 1006.000  N 1050.000  Z 103.000", output);
                // Guide nail height is the inner shot's top of stake, 103, less the rail's 102.5.
                Assert.Contains("Guide Nail Height: 0.500\n    Guide Nail Elv: 102.500\n    Inner Stake Offset: 1.000", output);
                // The inner rail of the right slope stands 5 m right of the line.
                Assert.Contains("Design Offset: 5.000", output);
                Assert.Contains("Horz Dist: 0.000", output);
                // The outer shot at 1006.5 stands 1.5 from the inner rail and 0.5 from the outer
                // one.
                Assert.Contains("Batter Rail Width: 1.500", output);
                Assert.Contains("Horz Dist: 0.500", output);
            }
            finally
            {
                StakeoutSettingArgs.StakePlacement.Set("0");
            }
        }

        [Fact]
        public void SlopesNeedElevationsAndAGrade()
        {
            // The errors come in this order: dual without a catch point, a hinge on FLAT, a zero
            // cut grade, and a shot with no elevation.
            string output = ShellRun.Run(Job, "stake dual\nstake catch FLAT right 50 50\nat 5 50 1\nstake catch L right 0 50\n"
                + "stake catch L right 50 50\nat 1004 1050");
            Assert.Contains("error: stake catch and report the catch point's position first", output);
            Assert.Contains("error: line FLAT has no elevation for the hinge", output);
            Assert.Contains("error: a level slope meets no ground: give a grade", output);
            Assert.Contains("error: a side slope is staked at a position with an elevation", output);
        }
    }
}
