/*
 * Runs road catch-point stakeout jobs through ShellRun.Run, which takes the job text and a
 * newline-separated command script and returns the shell's text output for the assertions. Most
 * tests start from Job and AtStation50, pick a tie slope, feed positions with at, and check the
 * catch point, the stake report and the map drawing. The tie slope can be a design tie, a node tie
 * keyed with grades, a hinge given by centre-line offset and vertical offset, or an outer segment
 * used as a tie. Two tests change static workflow settings and set them back in finally blocks.
 */
using Brimeto.SCS900.Framework.WorkflowArgs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The road catch point jobs through the shell, on road R running north from (1000, 2000),
    /// level at elevation 100: template T1 (each side EP 6 m at -3.33 %, ties cut 100 % and fill
    /// 50 %) at station 0, T2 (no right tie) at station 100. Each EP is at offset 6 and 99.8.
    /// Road Q has template T3 (EP as T1's, then SH 2 m at -25 %) and no ties.
    /// </summary>
    public class RoadCatchTests
    {
        /// <summary>
        /// Both roads follow the same line and stay at 100, so station s lies at N 2000 + s and an
        /// offset o right of the centre line lies at E 1000 + o. On Q the SH node ends 2 m past the
        /// EP and 0.5 m lower, at offset 8 and elevation 99.3.
        /// </summary>
        private const string Job = "hal R pob 0 1000 2000\nhal R line 0 200\nval R 0 100\nval R 200 100\n"
            + "hal Q pob 0 1000 2000\nhal Q line 0 200\nval Q 0 100\nval Q 200 100\n"
            + "template T1 left EP 6 -3.33333333333 cut 100 fill 50\ntemplate T1 right EP 6 -3.33333333333 cut 100 fill 50\n"
            + "template T2 left EP 6 -3.33333333333 cut 100 fill 50\ntemplate T2 right EP 6 -3.33333333333\n"
            + "template T3 left EP 6 -3.33333333333 SH 2 -25\ntemplate T3 right EP 6 -3.33333333333 SH 2 -25\n"
            + "templatestation R 0 T1\ntemplatestation R 100 T2\ntemplatestation Q 0 T3\n";

        /// <summary>
        /// This prefix selects road R and station 50, so each later position with N 2050 is on that
        /// cross section.
        /// </summary>
        private const string AtStation50 = "road R\nstation 50\n";

        [Fact]
        public void DesignFillTieCatchesTheGroundAtTheToeAndIsReportedAgainFromItsStoredHinge()
        {
            // The position is at offset 9, 3 m past the right hinge at 6. A 50 % fill grade drops
            // 1.5 m over that distance, from 99.8 to 98.3, so the point lies exactly on the slope.
            // After store and report, the final map, map section and stake dual work on the
            // reported point's model.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch\nslope 2\nat 1009 2050 98.3\nmap\nstore S7\nreport S7\nmap\nmap section\nstake dual");
            Assert.Contains("*  2 right hinge offset 6.000  elevation 99.800", output);
            Assert.Contains("cut 100.00%  fill 50.00%", output);
            Assert.Contains("  Stake Location In Tolerance\n  Point Name: R\n  Stake Data\n    Toe of slope 50.00%\n    Design Station: 50.000\n    Design Offset: 9.000", output);
            // The catch point is 3 m out from the hinge and 1.5 m below it, so going back to the
            // hinge the vertical offset is +1.5.
            Assert.Contains("Cross Storyboard\n    Catch Point to Hinge\n      Horiz Offset: 3.000\n      V Offset: 1.500", output);
            Assert.Contains("catch point E 1009.000  N 2050.000  Z 98.300\nslope used 50.00%", output);
            // The blue line runs from the hinge at E 1006 to the catch point at E 1009.
            Assert.Contains("point (1009.000, 2050.000) width 5 LightGreen selected\nline (1006.000, 2050.000) to (1009.000, 2050.000) width 2 Blue", output);
            Assert.Contains("Point Name: S7\n  Stake Data\n    Toe of slope 50.00%", output);
            // The report measures from the hinge outward, so the same 3 m and 1.5 m come out as a
            // negative rise and a -50 % slope.
            Assert.Contains("Hinge to Catch Point\n    Horiz Offset: 3.000\n    V Offset: -1.500\n    Slope: -50.00%", output);
            // The report's model has no section: map and map section draw nothing after it, and it has no catch point to mark.
            Assert.EndsWith("Staked Offset: 9.000\nerror: stake catch and report the catch point's position first\n", output);
        }

        [Fact]
        public void KeyedCutTieAtANodeCatchesTheGroundAtTheTop()
        {
            // Offset 8 is 2 m past the keyed node. A 100 % cut grade raises that by 2 m, from 99.8
            // to 101.8, so the position sits on the slope and is reported as top of slope.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch node 6 99.8 cut 100 fill none\nat 1008 2050 101.8");
            Assert.Contains("*  2 User Defined Tie hinge offset 6.000  elevation 99.800", output);
            Assert.Contains("cut 100.00%  fill -", output);
            Assert.Contains("Stake Location In Tolerance", output);
            Assert.Contains("Top of slope 100.00%", output);
            Assert.Contains("catch point E 1008.000  N 2050.000  Z 101.800", output);
        }

        [Fact]
        public void DesignTieAtANodeComesBackAfterANodeWithNone()
        {
            // A node keyed with no grades is refused. Stepping with node prev and then node next
            // returns to the design's right hinge, which has its own 100 % and 50 % grades.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch node 6 99.8\nnode prev\nnode next\nat 1009 2050 98.3");
            Assert.Contains("error: the node has no tie: give a cut or fill grade", output);
            Assert.Contains("*  2 right hinge offset 6.000  elevation 99.800\nslope right hinge offset 6.000  elevation 99.800: cut 100.00%  fill 50.00%", output);
            Assert.Contains("catch point E 1009.000  N 2050.000  Z 98.300", output);
        }

        [Fact]
        public void HalValTieHingesAtTheCentreLineOffsetAndCatchesTheGround()
        {
            // The hinge is 5 m right of the centre line and 0.3 m below its 100, which gives 99.7.
            // The position at offset 8 is 3 m past it, and a 33.33 % fill drops 1.0 m to 98.7.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch 50 33.3333333333 offset 5 vertical -0.3\nat 1008 2050 98.7");
            Assert.Contains("slope right hinge offset 5.000  elevation 99.700: cut 50.00%  fill 33.33%", output);
            Assert.Contains("Stake Location In Tolerance", output);
            Assert.Contains("Toe of slope 33.33%", output);
            Assert.Contains("catch point E 1008.000  N 2050.000  Z 98.700", output);
        }

        [Fact]
        public void TheNextStationCarriesEachKindOfTie()
        {
            // Each station next moves 10 m, here to 60, 70 and 80, and keeps whichever kind of tie
            // was chosen. The final position at N 2080 repeats the 3 m, 1.0 m fill trace of the
            // hinge at offset 5 and elevation 99.7.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch\nslope 2\nstation next\n"
                + "stake road catch node 6 99.8 cut 100 fill none\nstation next\n"
                + "stake road catch 50 33.3333333333 offset 5 vertical -0.3\nstation next\nat 1008 2080 98.7");
            Assert.Contains("catch point at station 60.000\n   1 left hinge offset -6.000  elevation 99.800\n*  2 right hinge offset 6.000", output);
            Assert.Contains("catch point at station 70.000\n   1 left hinge offset -6.000  elevation 99.800\n*  2 User Defined Tie hinge offset 6.000", output);
            Assert.Contains("catch point at station 80.000\nslope right hinge offset 5.000  elevation 99.700", output);
            Assert.Contains("catch point E 1008.000  N 2080.000  Z 98.700", output);
        }

        [Fact]
        public void DualStakeAndBatterRailsMarkTheRoadCatchPoint()
        {
            // The first stake dual comes before any slope is picked, and the first stake batter
            // comes before any position is given. These two produce the two errors counted below.
            // The last run stakes a cut catch point at offset 8 and elevation 101.8.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch\nstake dual\nslope 2\nstake batter\nat 1009 2050 98.3\nstake dual\nat 1010 2050 97.8\nstore D1\nstake batter\n"
                + "at 1010 2050 98.8\nstake road catch\nslope 2\nat 1008 2050 101.8\nstake batter");
            // No slope, or no position yet: nothing to mark.
            Assert.Equal(2, output.Split(new[] { "error: stake catch and report the catch point's position first" }, System.StringSplitOptions.None).Length - 1);
            // The dual stake stands 1 m past the catch point at offset 9, and at the catch point's
            // elevation of 98.3. D1 is stored there 0.5 m lower, at 97.8.
            Assert.Contains("stake E 1010.000  N 2050.000  Z 98.300", output);
            Assert.Contains("Measurement To Catch Pt\n    Horiz Offset: 1.000\n    V Offset: 0.500", output);
            Assert.Contains("stored D1  E 1010.000  N 2050.000  Z 97.800\n  Lat Offset To Ref Stake: 1.000 m", output);
            // The rails at offsets 10 and 11 fall 0.5 m over 1 m, which is the 50 % fill grade.
            Assert.Contains("inner rail E 1010.000  N 2050.000  Z 98.800\nouter rail E 1011.000  N 2050.000  Z 98.300", output);
            // The inner rail on the right stands 10 m right of the centre line.
            Assert.Contains("Design Offset: 10.000", output);
            // In cut the rails lie on the cut slope, 1 and 2 m beyond the catch point.
            Assert.Contains("inner rail E 1009.000  N 2050.000  Z 102.800\nouter rail E 1010.000  N 2050.000  Z 103.800", output);
        }

        [Fact]
        public void NailOffsetStakesWhereTheSlopeStandsTheOffsetAboveThePosition()
        {
            try
            {
                // Under VerticalSingle with a 0.5 m nail offset, the fill slope at offset 8 is
                // 99.8 - 1.0 = 98.8. That is 0.5 m above the 98.3 position, so the catch point is
                // reported at E 1008 with the position's elevation.
                string output = ShellRun.Run(Job, AtStation50 + "set StakeMethod VerticalSingle\nset StakeCPSingleVOffsetToNail 0.5\n"
                    + "stake road catch\nslope 2\nat 1009 2050 98.3");
                Assert.Contains("Nail Elev: 98.300", output);
                Assert.Contains("diagram 96x96", output);
                Assert.Contains("catch point E 1008.000  N 2050.000  Z 98.300", output);
            }
            finally
            {
                // These settings are static and stay in effect after Run returns, so they are put
                // back for the other tests.
                StakeoutCatchPointSettingWorkflowArgs.StakeMethod = StakeoutCatchPointSettingWorkflowArgs.StakeType.None;
                StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.Set("0");
            }
        }

        [Fact]
        public void PositionAboveAFillOnlyHingeIsOutsideTheSlope()
        {
            // The position at 100.5 is above the 99.8 hinge, and the node has no cut grade. The
            // fill grade is used, reported with a negative sign, whereas the fill catch in the
            // first test reports it as positive.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch node 6 99.8 cut none fill 50\nat 1008 2050 100.5");
            Assert.Contains("slope used -50.00%", output);
        }

        [Fact]
        public void SlopeGoneAtAnotherStationIsAnErrorLine()
        {
            // Station next from 90 lands on 100, where template T2 has no right tie, so the picked
            // right slope no longer exists.
            string output = ShellRun.Run(Job, "road R\nstation 90\nstake road catch\nslope 2\nstation next\nat 1009 2100 98.3");
            Assert.Contains("error: the catch point's slope is not in the section here", output);
            Assert.DoesNotContain("Stake Data", output);
        }

        [Fact]
        public void PreviousAndNextWrapAroundTheSlopes()
        {
            // With two ties, slope prev and slope next step past either end and wrap around. Slope
            // 9 is refused, and the output ends on the last valid pick, tie 1 on the left.
            string output = ShellRun.Run(Job, AtStation50 + "stake road catch\nslope prev\nslope prev\nslope next\nslope 9");
            Assert.Contains("no slope picked", output);
            Assert.Contains("*  1 left hinge offset -6.000  elevation 99.800\n   2 right", output);
            Assert.Contains("   1 left hinge offset -6.000  elevation 99.800\n*  2 right", output);
            Assert.EndsWith("*  1 left hinge offset -6.000  elevation 99.800\n   2 right hinge offset 6.000  elevation 99.800\nslope left hinge offset -6.000  elevation 99.800: cut 100.00%  fill 50.00%\n"
                + "error: slope 9: the section has 2 ties to pick from\n", output);
        }

        [Fact]
        public void OuterSegmentsAsTiesStakeTheOuterGradeFromItsInnerNode()
        {
            try
            {
                // With the setting on, Q's SH segment becomes a fill tie hinged at the EP (offset
                // 6, elevation 99.8), with the SH's 25 % as its grade. The position at offset 8 is
                // 2 m out and 0.5 m lower, at 99.3.
                string output = ShellRun.Run(Job, "set RoadOuterSegmentAsTie 1\nroad Q\nstation 50\nstake road catch\nslope 2\nat 1008 2050 99.3\nstation next");
                Assert.Contains("   1 Tie 0 Left Fill hinge offset -6.000  elevation 99.800\n*  2 Tie 0 Right Fill hinge offset 6.000", output);
                Assert.Contains("cut -  fill 25.00%", output);
                Assert.Contains("Stake Location In Tolerance", output);
                Assert.Contains("catch point E 1008.000  N 2050.000  Z 99.300", output);
                Assert.Contains("catch point at station 60.000\n   1 Tie 0 Left Fill hinge offset -6.000  elevation 99.800\n*  2 Tie 0 Right Fill", output);
                // A section of three nodes has an outer segment each side, both hinged on the centre line.
                output = ShellRun.Run(Job, AtStation50 + "stake road catch\nslope 2");
                // The setting is still on for this run. On R each side has only an EP, so the
                // outer segment runs from the centre line, at offset 0 and elevation 100.
                Assert.Contains("   1 Tie 0 Left Fill hinge offset 0.000  elevation 100.000\n*  2 Tie 0 Right Fill hinge offset 0.000", output);
            }
            finally
            {
                // The setting is static, so it is reset even when an assertion fails.
                StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.Set("false");
            }
        }
    }
}
