/*
 * Runs road geometry jobs through ShellRun.Run: sections, profiles, template stations and keyed-in
 * alignments. Sections and map output are checked at stations, including past the end of the road.
 * Template stations are stepped, snapped to and removed, with the database file read back to see
 * what was saved. Alignments are keyed in from lines, either by PI or by segments with elevations,
 * and bad roads and key-ins are refused with error lines.
 */
using System.IO;
using Brimeto.SCS900.Data.DataManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The road jobs through the shell, on road R keyed in by PI (north 100 m, an arc of radius 50
    /// turning right at the PI, then east), with grade breaks at stations 20 and 120 and templates
    /// T1 (two nodes left, one right) at station 0 and T2 (one left, two right) at station 100.
    /// </summary>
    public class RoadTests
    {
        /// <summary>
        /// The 90° turn of radius 50 takes 50 m off each 100 m straight, so R is 50 + 78.54 + 50 =
        /// 178.54 m long. The profile is flat at 100 before station 20, rises 2 % to 102 at 120,
        /// and stays flat after that.
        /// </summary>
        private const string Job = "hal R pob 0 1000 2000\nhal R pi 1000 2100 50\nhal R pi 1100 2100\nval R 20 100\nval R 120 102\n"
            + "template T1 left EP 3.5 -2 SH 1 -4 cut 50 fill 33.333\ntemplate T1 right EP 3.5 -2 cut 50 fill 25\n"
            + "template T2 left EP 5 -2 cut 100 fill 50\ntemplate T2 right EP 5 -3 SH 2 -5 fill 50\n"
            + "templatestation R 0 T1\ntemplatestation R 100 T2\n"
            + "hal NOVAL pob 0 0 0\nhal NOVAL line 45 10\npoint S1 1001 2000.3\npoint S2 1001 2000.8\n";

        /// <summary>
        /// L1 runs north from A to B, turns right on a radius-50 arc to C, then runs east to D.
        /// Only A to D have elevations.
        /// </summary>
        private const string Lines = "point A 0 0 10\npoint B 0 100 11\npoint C 50 150 12\npoint D 150 150 13\n"
            + "point E 300 0\npoint F 300 100\npoint M 360 100\npoint G 330 70\npoint H 310 70\n"
            + "line L1 A B arc 50 right C D\nline L2 E F through M G H\n";

        [Fact]
        public void RoadSectionsAtTemplateStationsBetweenThemAndPastTheVal()
        {
            // Station 50 is 30 m into the 2 % grade, at 100.6. Station 200 is 21.46 m past the
            // end, along the last straight east, at E 1121.46.
            string output = ShellRun.Run(Job, "road R\nstation 50\nstation 200\nxsection\nmap");
            Assert.Contains("start station 0.000  end station 178.540", output);
            // At a template station its own nodes; halfway the shorter side repeats its outer node.
            Assert.Contains("  SH     offset -4.500  elevation 99.890\n  EP     offset -3.500  elevation 99.930\n  CL     offset 0.000  elevation 100.000\n  EP     offset 3.500  elevation 99.930\n  tie left", output);
            Assert.Contains("station 50.000  E 1000.000  N 2050.000  Z 100.600", output);
            // Halfway, the left EP is 4.25 m wide and the SH, which shrinks to nothing at T2, is
            // 0.5 m. The drop is 0.085 + 0.02 from 100.6, which gives 100.495.
            Assert.Contains("  SH     offset -4.750  elevation 100.495", output);
            // On the right, T1's repeated outer node at 3.5 (0.07 below) and T2's SH at 7 (0.25
            // below) average to offset 5.25, 0.16 below, at 100.44.
            Assert.Contains("  SH     offset 5.250  elevation 100.440", output);
            // The left ties average T1's 50 % and T2's 100 % cut to 75 %, and 33.333 % and 50 %
            // fill to 41.67 %.
            Assert.Contains("  tie left: cut 75.00%  fill -41.67%", output);
            Assert.Contains("station 200.000  E 1121.460  N 2100.000  Z 102.000", output);
            Assert.Contains("  tie right: cut -  fill -50.00%", output);
            // The left EP at station 200 is 5 m out at -2 %, which is 0.1 m below 102.
            Assert.Contains("ray (-5.000, 101.900) azimuth 5.497787 Red", output);
            // The road runs east here, so the left EP at offset -5 is 5 m north of the centre
            // line.
            Assert.Contains("line (1121.460, 2105.000) to (1121.460, 2100.000)", output);
        }

        [Fact]
        public void TemplateStationsAreSteppedThroughAndRemoved()
        {
            // Station 140 lies after template station 100. After the removal, only T1's station 0
            // is left in the saved job.
            string output = ShellRun.Run(Job, "templates R\nstation 140\ntemplate prev\ntemplate next\ntemplate remove");
            Assert.Contains("template station 0.000  T1\ntemplate station 100.000  T2\n", output);
            Assert.Contains("templates: T1  (next)", output);
            Assert.Contains("templates: T2 after  (previous)", output);
            Assert.Contains("error: no next template station", output);
            Assert.Contains("templates: T1 after  (previous)\n  SH     offset -4.500  elevation 101.490", output);
            string saved = File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName);
            Assert.Contains("templatestation R 0 T1", saved);
            Assert.DoesNotContain("templatestation R 100", saved);
        }

        [Fact]
        public void StationNearATemplateStationSnapsToIt()
        {
            // The output is compared after removing carriage returns. It contains each command
            // line after "> ".
            string output = ShellRun.Run(Job, "templates R\nstation 49.6\nstation S1\nstation S2", true).Replace("\r", "");
            Assert.Contains("templates: T1 to T2  (previous)  (next)", output);
            // S1, 0.3 m along the road, snaps to template station 0, while S2 at 0.8 m keeps its
            // own station.
            Assert.Contains("> station S1\nstation 0.000", output);
            Assert.Contains("> station S2\nstation 0.800", output);
        }

        [Fact]
        public void KeyInByPiMatchesTheLinesAndSplitsALargeArc()
        {
            string output = ShellRun.Run(Lines, "keyin K1 pi L1\nkeyin K2 pi L2\nroad K1\nstation 139.270\nroad K2\nstation 100\nstation 170.686\nkeyin K5 pi L1 L2");
            Assert.Contains("  hal K1 pi 150 150\nstart station 0.000  end station 278.540", output);
            Assert.Contains("road K2: 6 elements, 0 grade breaks added\n  hal K2 pob 0 300 0\n  hal K2 pi 300 100\n  hal K2 pi 300 172.426", output);
            Assert.Contains("start station 0.000  end station 261.372", output);
            // Station 139.27 is 39.27 m, or 45°, into the arc centred at (50, 100). That gives E
            // 50 - 35.355 and N 100 + 35.355.
            Assert.Contains("station 139.270  E 14.645  N 135.355", output);
            // K2 has no VAL, so its elevation is shown as ?.
            Assert.Contains("station 100.000  E 300.000  N 100.000  Z ?", output);
            Assert.Contains("station 170.686  E 351.213  N 121.213", output);
            string saved = File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName);
            Assert.Contains("hal K1 pob 0 0 0\nhal K1 pi 0 100\nhal K1 pi ", saved);
            Assert.Contains("hal K1 pi 50 150\nhal K1 pi 150 150\n", saved);
            Assert.Contains("hal K2 pi 300 172.426", saved);
            Assert.Contains("hal K2 pi 402.426", saved);
            // A second line's start is a PI on from the first line's end, not a second POB.
            Assert.Contains("hal K5 pi 150 150\nhal K5 pi 300 0\nhal K5 pi 300 100\n", saved);
            Assert.Contains("start station 0.000  end station 752.044", output);
        }

        [Fact]
        public void KeyInBySegmentsWithValGrowsTheRoadAndGivesItsProfile()
        {
            // The val option takes profile points from the line points' elevations, 10 to 13. The
            // second key-in adds a 50 m straight east from D to P, then L3 north, with no new
            // profile.
            string output = ShellRun.Run(Lines + "point P 200 150\npoint Q 200 250\nline L3 P Q\n", "keyin K3 segments L1 val\nkeyin K3 segments L3\nprofile K3\nroad K3\nstation 300");
            Assert.Contains("  val K3 278.53981633974485 13\nstart station 0.000  end station 278.540", output);
            Assert.Contains("  hal K3 line 90 50\n  hal K3 line 0 100\n  val K3 0 10", output);
            Assert.Contains("station 0.000  elevation 10.000\nstation 100.000  elevation 11.000\nstation 178.540  elevation 12.000\nstation 278.540  elevation 13.000\n", output);
            Assert.Contains("start station 0.000  end station 428.540", output);
            // Station 300 is 21.46 m along the straight east from D, past the last profile point,
            // so it keeps 13.
            Assert.Contains("station 300.000  E 171.460  N 150.000  Z 13.000", output);
            string saved = File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName);
            Assert.Contains("hal K3 pob 0 0 0\nhal K3 line 0 100\nhal K3 arc 0 78.5398163397448", saved);
            Assert.Contains("hal K3 line 90 100\nhal K3 line 90 50\nhal K3 line 0 100\n", saved);
        }

        [Fact]
        public void BadRoadsAndKeyInsAreRefused()
        {
            string output = ShellRun.Run(Job + Lines + "hal BAD pob 0 0 0\nhal BAD pi 0 100 200\nhal BAD pi 100 100\n",
                "road BAD\ntemplates NOVAL\nkeyin K4 segments L2 val\nprofile NOVAL\nroad NONE");
            // A 90° turn of radius 200 needs 200 m of tangent each side, but the straights from PI
            // 1 are only 100 m.
            Assert.Contains("error: road BAD: the arc at PI 1 overruns its straights", output);
            Assert.Contains("error: Select Road With VAL", output);
            Assert.Contains("error: val takes elevations from the lines, and none has any", output);
            Assert.Contains("error: road NOVAL has no VAL", output);
            Assert.Contains("error: no road named NONE", output);
        }
    }
}
