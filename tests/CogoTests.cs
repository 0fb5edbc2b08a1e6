/*
 * Runs the COGO commands through ShellRun on one fixed job and checks the printed values and the
 * points added. Each worked number below comes from the job's coordinates, and points without a Z
 * print "?" for any height.
 */
using Xunit;

namespace Tests
{
    /// <summary>
    /// The COGO jobs through the shell, on a 10 m square A B C D with its diagonals and two arcs
    /// from F to G (radius 10 turning left, and through M).
    /// </summary>
    public class CogoTests
    {
        private const string Job = "point A 0 0 10\npoint B 0 10 12\npoint C 10 10\npoint D 10 0 11\npoint E 5 -5\n"
            + "point F 20 0\npoint G 20 20\npoint M 24.142135623731 10\n"
            + "line SQ A B C D A\nline ARC F arc 10 left G\nline TH F through M G\nline X A C\nline Y B D\n";

        [Fact]
        public void AngleIsTurnedClockwiseAndWrapsPastFullCircle()
        {
            // From B (north of A) clockwise to D (east) is 90°; reversing the order turns the
            // other 270°.
            string output = ShellRun.Run(Job, "angle B A D\nangle D A B");
            Assert.Contains("Angle: 90°00'00\"", output);
            Assert.Contains("Angle: 270°00'00\"", output);
        }

        [Fact]
        public void AreaOfPointsOrClosedLineWithVolume()
        {
            // The square's 100 m² × 0.5 thickness gives 50 m³; the compact report indents area and
            // perimeter on their own lines.
            string output = ShellRun.Run(Job, "area A B C D thickness 0.5\nset report compact\narea SQ");
            Assert.Contains("Volume: 50.000 m³", output);
            Assert.Contains("Perimeter: 40.000 m", output);
            Assert.Contains("  Area: 100.000 m²\n  Perimeter: 40.000 m\n", output.Replace("\r", ""));
        }

        [Fact]
        public void AreaIsRefusedForCrossingEdgesAndTooFewPoints()
        {
            // A C B D traces the two diagonals, which cross.
            string output = ShellRun.Run(Job, "area A C B D\narea A B");
            Assert.Contains("error: Area Line Cannot Cross Itself", output);
            Assert.Contains("error: an area needs three points", output);
        }

        [Fact]
        public void DownAndOutAlongSegmentAndPastBothEnds()
        {
            // B lies 10/√2 = 7.071 along A to C and as far to its left, shown negative; from A
            // north, E is 5 behind and 5 right; from B south, 15 along and 5 left.
            string output = ShellRun.Run(Job, "downout X 1 B\nset report compact\ndownout A B E\ndownout B A E");
            Assert.Contains("Down: 7.071 m", output);
            Assert.Contains("Out: -7.071 m", output);
            Assert.Contains("Down: -5.000  Out: 5.000", output);
            Assert.Contains("Down: 15.000  Out: -5.000", output);
        }

        [Fact]
        public void TotalDistanceLosesSlopeAndVerticalWithoutElevation()
        {
            // A to B is 10 m and B to D 14.142 m; slope lengths add 10.198 + 14.177 = 24.375, and
            // net VD is D's 11 − A's 10.
            string output = ShellRun.Run(Job, "totaldist A B D\ntotaldist A B C");
            Assert.Contains("Total HD: 24.142 m", output);
            Assert.Contains("Total SD: 24.375 m", output);
            Assert.Contains("Net VD: 1.000 m", output);
            Assert.Contains("Total SD: ?", output);
        }

        [Fact]
        public void IntersectionPointsAreAddedToTheJob()
        {
            string output = ShellRun.Run(Job, "intersect A C B D\nintersect X 1 ARC 1\nintersect TH 1 ARC 1\npoints");
            // The diagonals meet at (5, 5); Z 11.5 lies halfway between B's 12 and D's 11.
            Assert.Contains("new point 1  E 5.000  N 5.000  Z 11.500", output);
            // The line y = x meets the circle of radius 10 about (20, 10) at (10, 10) and (20,
            // 20), numbered 2 and 3.
            Assert.Contains("new point 2  E 10.000  N 10.000  Z ?", output);
            Assert.Contains("new point 3  E 20.000  N 20.000  Z ?", output);
            // TH's circle about (10, 10), radius 14.142, meets ARC's circle at F and G.
            Assert.Contains("new point 4  E 20.000  N 0.000  Z ?", output);
            Assert.Contains("new point 5  E 20.000  N 20.000  Z ?", output);
            Assert.Contains("\n5  E 20.000  N 20.000", output.Replace("\r", ""));
        }

        [Fact]
        public void ParallelLinesDoNotIntersect()
        {
            string output = ShellRun.Run(Job, "intersect A B C D\npoints");
            Assert.Contains("error: Lines Do Not Intersect", output);
            Assert.DoesNotContain("\n1  E", output);
        }

        [Fact]
        public void PointInDirectionByAzimuthOrTowardAPoint()
        {
            string output = ShellRun.Run(Job, "direction A 45 14.142135623731\ndirection A C 5");
            Assert.Contains("new point 1  E 10.000  N 10.000  Z 10.000", output);
            Assert.Contains("new point 2  E 3.536  N 3.536  Z 10.000", output);
        }

        [Fact]
        public void RadiusPointOfArcSegments()
        {
            string output = ShellRun.Run(Job, "radiuspoint ARC 1\nradiuspoint TH 1\nmap\nradiuspoint SQ 1");
            // F to G is a 20 m chord, so radius 10 puts the centre at its midpoint (20, 10); F, M
            // and G lie 14.142 m from (10, 10).
            Assert.Contains("radius 10.000 m", output);
            Assert.Contains("new point 1  E 20.000  N 10.000", output);
            Assert.Contains("radius 14.142 m", output);
            Assert.Contains("arc (20.000, 0.000) to (20.000, 20.000) centre (10.000, 10.000) left", output);
            Assert.Contains("error: segment 1 of SQ is not an arc", output);
        }

        [Fact]
        public void FreePointPickListsThePicks()
        {
            string output = ShellRun.Run(Job, "pick C E");
            Assert.Contains("C  E 10.000  N 10.000  Z ?\n", output.Replace("\r", ""));
            Assert.Contains("E  E 5.000  N -5.000  Z ?", output);
        }
    }
}
