/*
 * Checks the distance command on A and B, 3 east and 4 north apart and rising 1.5, plus its
 * compact and ratio forms, a point without Z, and one error line for each bad command.
 */
using Xunit;

namespace Tests
{
    public class DistanceTests
    {
        private const string Job = "point A 100 200 10\npoint B 103 204 11.5\npoint C 100 195\nline L A B C\n";

        [Fact]
        public void DistanceReportsHorizontalVerticalSlopeAndBearing()
        {
            // dE 3 and dN 4 give HD 5; VD 1.5 over 5 is a 30% slope; the bearing atan(3/4) is
            // 36°52'12".
            string output = ShellRun.Run(Job, "distance A B");
            Assert.Contains("HD: 5.000 m", output);
            Assert.Contains("VD: 1.500 m", output);
            Assert.Contains("Slope: 30.00%", output);
            Assert.Contains("Bearing: 36°52'12\"", output);
        }

        [Fact]
        public void SegmentOfLineAndTwoRowForm()
        {
            string output = ShellRun.Run(Job, "set report compact\nset slope ratio\ndistance L 1");
            Assert.Contains("Bearing: 36°52'12\"", output);
            // The ratio form is 1 : HD/VD = 5/1.5 = 3.333.
            Assert.Contains("HD: 5.000  VD: 1.500  Slope: 1:3.333", output);
        }

        [Fact]
        public void PointWithoutElevationGivesNoVerticalDistanceOrSlope()
        {
            string output = ShellRun.Run(Job, "distance A C");
            Assert.Contains("VD: ?", output);
            Assert.Contains("Slope: ?", output);
            // C lies due south of A.
            Assert.Contains("Bearing: 180°00'00\"", output);
        }

        [Fact]
        public void BadInputGivesOneErrorLineAndTheShellGoesOn()
        {
            // The shell prints an error line for each bad command and still runs the last one.
            string output = ShellRun.Run(Job, "distance A X\ndistance A A\ndistance L 3\nfly\ndistance A B");
            Assert.Contains("error: no point named X", output);
            Assert.Contains("error: distance needs a second point", output);
            Assert.Contains("error: line L has segments 1 to 2, not 3", output);
            Assert.Contains("error: unknown command fly", output);
            Assert.Contains("HD: 5.000 m", output);
        }
    }
}
