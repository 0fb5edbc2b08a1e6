/*
 * Runs road feature stakeout jobs through ShellRun.Run and checks the reported design point, the
 * cut or fill and the storyboards. The features staked are a design node, a custom crossing point
 * and a custom segment. Each feature can be moved by an offset along a slope, along the segment
 * next to it, or as a dual projection. Other tests store a point and check the saved database
 * file, step stations until the node disappears, and check refusals and the guide-line warning.
 * Static settings changed by a test are restored in finally blocks.
 */
using System.IO;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The road feature stakeout jobs through the shell, on road R running north from (1000, 2000)
    /// at 1 % from elevation 100: template T1 (left EP 3.5 m at -2 %, SH 1 m at -4 %; right EP, KB
    /// on EP, SH) at station 0 and T2 (no SH right) at station 100. At station 50 the centre line
    /// is at 100.5, each EP at offset 3.5 and 100.43, the left SH at -4.5 and 100.39, the right SH
    /// (halfway to T2) at 4 and 100.41.
    /// </summary>
    public class RoadStakeTests
    {
        /// <summary>
        /// The profile rises 2 m over 200 m, which is 1 %. At station 50 that puts the centre line
        /// at 100.5. The right SH's width shrinks from 1 m at T1 to nothing at T2, because T2 has
        /// no SH on the right.
        /// </summary>
        private const string Job = "hal R pob 0 1000 2000\nhal R line 0 200\nval R 0 100\nval R 200 102\n"
            + "template T1 left EP 3.5 -2 SH 1 -4 cut 50 fill 50\ntemplate T1 right EP 3.5 -2 KB 0 0 SH 1 -4 fill 50\n"
            + "template T2 left EP 3.5 -2 SH 1 -4\ntemplate T2 right EP 3.5 -2 KB 0 0\n"
            + "templatestation R 0 T1\ntemplatestation R 100 T2\n";

        /// <summary>
        /// This prefix selects road R at station 50. At that station N 2050 lies on the section,
        /// and E 1000 + o is offset o to the right.
        /// </summary>
        private const string AtStation50 = "road R\nstation 50\n";

        [Fact]
        public void DesignFeatureTwoCentimetresOffIsInToleranceWithItsCutAndStoryboards()
        {
            // The design EP is at E 1003.5 and elevation 100.43. The position is 0.02 m further
            // out and 0.02 m higher, which gives a cut of 0.02.
            string output = ShellRun.Run(Job, AtStation50 + "stake feature EP:right\nat 1003.52 2050 100.45\nmap");
            Assert.Contains("staking Design at station 50.000: EP  offset 3.500  elevation 100.430", output);
            Assert.Contains("Stake Location In Tolerance", output);
            Assert.Contains("Road Staking Projected Elv: 100.430", output);
            Assert.Contains("Cut: 0.020", output);
            Assert.Contains("Staked Station: 50.000\n  Staked Offset: 3.520", output);
            Assert.Contains("Feature Storyboard\n    EP to Center Line\n      Horiz Offset: 3.500\n      V Offset: 0.070\n      Slope: -2.00%", output);
            // KB sits on the EP (its width is 0), so the staked point is 0.02 m out from it and
            // 0.02 m above it.
            Assert.Contains("Cross Storyboard\n    Staked Point to KB\n      Horiz Offset: 0.020\n      V Offset: -0.020", output);
            Assert.Contains("Stake Marking: 0.020 (Cut 0.020)", output);
            Assert.Contains("point (1003.500, 2050.000) width 3 Red", output);
        }

        [Fact]
        public void SlopeOffsetLandsOneMetreOutOnEitherSideTwoCentimetresLower()
        {
            // An offset of 1 m at -2 % from an EP at 3.5 and 100.43 lands at 4.5 and 100.41. The
            // left side mirrors this at -4.5, so the projected elevation appears twice.
            string output = ShellRun.Run(Job, AtStation50 + "stake feature EP:right\noffset 1 slope -2\nat 1004.5 2050 100.5\n"
                + "stake feature EP:left\noffset 1 slope -2\nat 995.5 2050 100.5");
            Assert.Contains("Offset: 1.000", output);
            Assert.Contains("Road Staking Offset Slope: -2.00%", output);
            Assert.Equal(2, Occurrences(output, "Road Staking Projected Elv: 100.410"));
            Assert.Contains("Staked Offset: 4.500", output);
            Assert.Contains("Staked Offset: -4.500", output);
        }

        [Fact]
        public void AdjacentAndDualOffsetsProjectOntoTheSegmentsEitherSide()
        {
            // Adjacent prev from the left EP follows the EP-to-SH segment 1 m out at -4 %, which
            // gives 100.39. Dual also extends the CL-to-EP grade of -2 % to 100.41, so the ground
            // at 100.5 is a 0.09 cut against it.
            string output = ShellRun.Run(Job, AtStation50 + "stake feature EP:left\noffset 1 adjacent prev\nat 995.5 2050 100.5\n"
                + "offset 1 dual prev\nat 995.5 2050 100.5");
            Assert.Contains("Road Staking Projected Elv: 100.390", output);
            Assert.Contains("Feature 1: EP", output);
            Assert.Contains("Projected Elev 1: 100.390", output);
            Assert.Contains("Feature 2: CL", output);
            Assert.Contains("Projected Slope 2: -2.00%", output);
            Assert.Contains("Projected Elev 2: 100.410", output);
            Assert.Contains("Cut 2: 0.090", output);
        }

        [Fact]
        public void DualOffsetOnASectionWithoutItsReferenceSegmentReportsTheFirstProjectionAlone()
        {
            // At station 100 the centre line is at 101 and the right EP at 100.93. One metre out
            // at -2 % gives 100.91, a fill of 0.41 over the 100.5 ground. Only this first
            // projection is reported.
            string output = ShellRun.Run(Job, AtStation50 + "stake feature EP:right\noffset 1 dual prev ref KB\nstation 100\nat 1004.5 2100 100.5");
            Assert.Contains("Projected Elev 1: 100.910\n    Marked Elev 1: 100.500\n    Fill 1: 0.410\n  Staked Station: 100.000", output);
            Assert.DoesNotContain("warning: Guide Line Elv Taller Than Stake", output);
        }

        [Fact]
        public void CustomFeatureIsWhereTheLineCrossesTheSegmentMovedDown()
        {
            // The line from the left SH (-4.5, 100.39) to the right SH (4, 100.41) rises 0.02 m
            // over 8.5 m. It meets the right side's -2 % grade from the centre line at offset
            // 4.447, elevation 100.411. With that grade lowered 0.3 m, the two extended lines meet
            // at -8.974, elevation 100.379, beyond the left SH.
            string output = ShellRun.Run(Job, AtStation50 + "stake custom SH:left SH:right across CL\nat 1004.447 2050 100.5\n"
                + "stake custom SH:left SH:right across CL segoffset 0.3 vertical");
            Assert.Contains("staking Custom at station 50.000: Stake Road Custom Feature  offset 4.447  elevation 100.411", output);
            Assert.Contains("Road Staking Intersect Slope: -2.00%", output);
            Assert.Contains("Stake Road Custom Feature to Center Line", output);
            Assert.Contains("staking Custom at station 50.000: Stake Road Custom Feature  offset -8.974  elevation 100.379", output);
        }

        [Fact]
        public void CustomSegmentIsStakedFromItsStartAlongIt()
        {
            // Half a metre from the right EP (3.5, 100.43) along the segment to the SH at (4,
            // 100.41) reaches the SH itself. That is why the projection is 100.41.
            string output = ShellRun.Run(Job, AtStation50 + "stake segment EP:right SH:right\noffset 0.5 adjacent next\nat 1004 2050 100.5");
            Assert.Contains("staking CustomSegment at station 50.000: EP  offset 3.500  elevation 100.430", output);
            Assert.Contains("Node 1: EP", output);
            Assert.Contains("Node 2: SH", output);
            Assert.Contains("Road Staking Projected Elv: 100.410", output);
        }

        [Fact]
        public void StoredFeaturePointKeepsItsRoadAndReportsAtItsStation()
        {
            // The stored point keeps the road name and the design EP. Reporting it after moving to
            // station 80 still gives station 50, so that text appears once for the stake and once
            // for the report.
            string output = ShellRun.Run(Job, AtStation50 + "stake feature EP:right\nat 1003.52 2050 100.45\nstore S1\nstation 80\nreport S1");
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            string saved = File.ReadAllText(db.FileName);
            Assert.Contains("attribute point S1 RoadFeature wzFeatureName=EP dFeatureE=1003.5 dFeatureN=2050 dFeatureElv=100.43", saved);
            Assert.Contains("attribute point S1 ReferenceLineInfo wzLineName=R", saved);
            Assert.Contains("Point Name: S1", output);
            Assert.Equal(2, Occurrences(output, "Station: 50.000\n    Ground Elev: 100.450\n    Road Staking Feature: EP"));
        }

        [Fact]
        public void NextStationCarriesTheFeatureAndItsOffsetUntilTheNodeIsGone()
        {
            // At station 60 the right SH is 0.4 m wide. It sits at offset 3.9, 0.016 m below the
            // EP's 100.53, at 100.514. The carried -2 % offset lowers that to 100.494. At station
            // 100 the SH is gone, and the output ends with only the position.
            string output = ShellRun.Run(Job, AtStation50 + "stake feature SH:right\noffset 1 slope -2\nstation next\nat 1004.9 2060 100.6\nstation 100\nat 1004.9 2060 100.6");
            Assert.Contains("staking Design at station 60.000: SH  offset 3.900  elevation 100.514", output);
            Assert.Contains("Road Staking Projected Elv: 100.494", output);
            Assert.Contains("error: the road feature is not in the section here", output);
            Assert.EndsWith("position E 1004.900  N 2060.000  Z 100.600\n", output);
        }

        [Fact]
        public void PositionsAndOffsetsThatCannotBeStakedAreRefused()
        {
            try
            {
                // These four refusals have four causes. The first position has no elevation. The
                // next segment from the right EP runs to a KB of zero width, so it is vertical.
                // The left SH has no segment beyond it. The selected station was changed to 20
                // after the feature was picked at 50.
                string output = ShellRun.Run(Job, AtStation50 + "stake feature EP:right\nat 1003.5 2050\noffset 1 adjacent next\n"
                    + "stake feature SH:left\noffset 1 adjacent prev\nset RoadSelectedStation 20\nat 995.5 2050 100.5");
                Assert.Contains("error: the position has no elevation to stake a road feature", output);
                Assert.Contains("error: the feature cannot be projected onto a vertical segment", output);
                Assert.Contains("error: the feature has no segment there", output);
                Assert.Contains("error: the road's station is not the section's: stake the feature again", output);
            }
            finally
            {
                StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Set("0");
            }
        }

        [Fact]
        public void GuideLineAboveTheTopOfStakeIsWarnedOf()
        {
            // Both settings are static and are reset in the finally block below.
            StakeoutSettingArgs.StakePlacement.Set("1");
            StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.Set("0.5");
            try
            {
                // The guide line stands 0.5 m above the design, at 100.93. A top of stake at 100.8
                // is below it and gives the one warning, and 101 is not. With 101, the marking is
                // 101 - 100.93 = 0.07, and the ground at 100.4 is 0.53 below the guide line.
                string output = ShellRun.Run(Job, AtStation50 + "stake feature EP:right\nat 1003.5 2050 100.4 tos 100.8\nat 1003.5 2050 100.4 tos 101");
                Assert.Contains("Guide Line Offset: 0.500", output);
                Assert.Equal(1, Occurrences(output, "warning: Guide Line Elv Taller Than Stake"));
                Assert.Contains("Stake Marking: 0.070 (Cut -0.530)", output);
            }
            finally
            {
                StakeoutSettingArgs.StakePlacement.Set("0");
                StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.Set("0");
            }
        }

        private static int Occurrences(string text, string part)
        {
            // Counts non-overlapping occurrences by how much the text shrinks when every
            // occurrence is removed, divided by the length of one occurrence.
            return (text.Length - text.Replace(part, string.Empty).Length) / part.Length;
        }
    }
}
