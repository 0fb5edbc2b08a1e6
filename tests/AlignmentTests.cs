/*
 * Runs the alignment commands through ShellRun against one fixed job and checks the printed lines.
 * Each command after "alignment" works on that line, and new points are numbered in the order they
 * are made.
 */
using Xunit;

namespace Tests
{
    /// <summary>
    /// The alignment jobs through the shell, on an L-shaped line A B C (north 100 m, then east
    /// 100 m) and an arc from D to C of radius 50 turning left.
    /// </summary>
    public class AlignmentTests
    {
        private const string Job = "point A 0 0 10\npoint B 0 100 20\npoint C 100 100 20\npoint D 100 50\n"
            + "point P 30 60\npoint Q 200 120\npoint R -10 110\nline L A B C\nline ARC D arc 50 left C\n";

        [Fact]
        public void StationsStepByIntervalAndTangentPointAndSnapToPoints()
        {
            string output = ShellRun.Run(Job, "alignment L\nstation 95\nstation next\nstation next\nstation prev\nstation P\nstation Q\nstation R\nmap", true);
            Assert.Contains("start station 0.000  end station 200.000", output);
            // Station 95 steps next to 100, the tangent point B, and the next step from there
            // lands on 110, 10 m along B to C.
            Assert.Contains("station 100.000  E 0.000  N 100.000  Z 20.000\n> station next\nstation 110.000  E 10.000", output.Replace("\r", ""));
            // P (30, 60) projects onto A to B at 60 m, and Z interpolates from A's 10 to B's 20 as
            // 16.
            Assert.Contains("station 60.000  E 0.000  N 60.000  Z 16.000", output);
            // Q lies past C, so its station runs on along the last leg: 100 + 100 + 100 = 300.
            Assert.Contains("station 300.000  E 200.000  N 100.000", output);
            Assert.Contains("point Tangent (0.000, 100.000)", output);
        }

        [Fact]
        public void StationOffsetMovesWithoutAnAlignmentAreRefused()
        {
            Assert.Contains("error: select an alignment first", ShellRun.Run(Job, "offsetpoint 50 5"));
        }

        [Fact]
        public void OffsetPointAtStationWithTheCornerRuleAndPastTheEnd()
        {
            string output = ShellRun.Run(Job, "alignment L\noffsetpoint 50 5\noffsetpoint 100 5\noffsetpoint 100 -5\noffsetpoint 250 0\noffsetpoint 50 5 1.5\noffsetpoint 50 5 elev 7");
            Assert.Contains("new point 1  E 5.000  N 50.000  Z 15.000", output);
            // At the corner B the offset runs along the bisector of the north and east legs: 5 ×
            // 0.7071 = 3.536 off both axes, and −5 mirrors it.
            Assert.Contains("new point 2  E 3.536  N 96.464  Z 20.000", output);
            Assert.Contains("new point 3  E -3.536  N 103.536", output);
            Assert.Contains("new point 4  E 150.000  N 100.000", output);
            // A bare third number adds to the line's Z (15 + 1.5), while elev 7 replaces it.
            Assert.Contains("new point 5  E 5.000  N 50.000  Z 16.500", output);
            Assert.Contains("new point 6  E 5.000  N 50.000  Z 7.000", output);
        }

        [Fact]
        public void OffsetPointsAtNodesAndIntervalsTakeAnEnteredElevation()
        {
            string output = ShellRun.Run(Job, "alignment L\noffsetpoints 5 interval 40\noffsetpoints 5 elev 3 nodes");
            // Interval 40 gives stations 0, 40, 80, the tangent point 100, then 120, 160 and 200
            // as points 1 to 7; the nodes A, B, C follow as 8 to 10 at Z 3.
            Assert.Contains("new point 3  E 5.000  N 80.000  Z 18.000", output);
            Assert.Contains("new point 5  E 20.000  N 95.000  Z 20.000", output);
            Assert.Contains("new point 7  E 100.000  N 95.000  Z 20.000", output);
            Assert.Contains("new point 9  E 3.536  N 96.464  Z 3.000", output);
            Assert.DoesNotContain("new point 11", output);
        }

        [Fact]
        public void OffsetReachingTheCentreOfAnArcIsRefused()
        {
            // ARC's centre lies 43.301 west of the chord midpoint (100, 75); −60 on the centre
            // side passes the 50 m radius, so nothing is added, and the 30 m point at radius 55 is
            // number 2.
            string output = ShellRun.Run(Job, "alignment ARC\noffsetpoints -60 interval 10\noffsetpoints 5 interval 30");
            Assert.Contains("error: no offset points", output);
            Assert.Contains("new point 2  E 111.538  N 79.198", output);
        }

        [Fact]
        public void DeflectionFromTheStation()
        {
            string output = ShellRun.Run(Job, "alignment L\ndeflection 50 90 -5\ndeflection 50 0 5 elev 2");
            Assert.Contains("new point 1  E 0.000  N 55.000  Z 15.000", output);
            Assert.Contains("new point 2  E 5.000  N 50.000  Z 2.000", output);
        }

        [Fact]
        public void ReversedAlignmentRunsFromTheEnd()
        {
            // Reversed, station 50 counts back from C, and a right offset while heading west
            // points north.
            string output = ShellRun.Run(Job, "alignment L reverse\nstation 50\noffsetpoint 50 5");
            Assert.Contains("station 50.000  E 50.000  N 100.000", output);
            Assert.Contains("new point 1  E 50.000  N 105.000", output);
        }
    }
}
