/*
 * Runs the line commands through ShellRun and checks printed points, lines read back from the
 * reopened job file, and DXF text written beside the job file. The arc and circle facts trace
 * centres, radii and DXF angles from the job's coordinates.
 */
using System.IO;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The COGO line jobs through the shell, on a 100 m line L1 and a 100 × 50 rectangle L2.
    /// </summary>
    public class LineTests
    {
        private const string Job = "point A 0 0 10\npoint B 100 0 20\npoint C 100 50\npoint D 0 50\npoint E 50 -10\npoint F 50 60\npoint G 0 100\n"
            + "line L1 A B\nline L2 A B C D A\n";

        [Fact]
        public void EndPointsLeaveOutTheRepeatedStartOfAClosedLine()
        {
            string output = ShellRun.Run(Job, "endpoints L2");
            // Splitting on "\n" leaves one empty tail, so four lines means A, B, C and D once
            // each.
            Assert.Equal(4, output.Split('\n').Length - 1);
            Assert.Contains("D  E 0.000  N 50.000", output);
        }

        [Fact]
        public void MidpointIsAddedWithTheLineElevation()
        {
            string output = ShellRun.Run(Job, "midpoint L1");
            Assert.Contains("new point 1  E 50.000  N 0.000  Z 15.000", output);
        }

        [Fact]
        public void SubdivideByCountAndByLengthWithARemainder()
        {
            // Ten new points in all: the count call gives points up to 5, with E 25 and E 75 among
            // them, and the length call's last 30 m mark, 90, is point 10, 10 m short of B.
            string output = ShellRun.Run(Job, "subdivide L1 count 4\nsubdivide L1 length 30");
            Assert.Contains("new point 3  E 25.000", output);
            Assert.Contains("new point 5  E 75.000", output);
            Assert.Contains("new point 10  E 90.000", output);
            Assert.DoesNotContain("new point 11", output);
        }

        [Fact]
        public void CreatedLineIsReadBackFromTheJobFile()
        {
            ShellRun.Run(Job, "createline K featureline E F newpoints");
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            db.Open(db.FileName);
            // newpoints makes new points 1 and 2 for E and F, and they form K's path.
            Assert.Equal("1 2", db.GetPolyline("K").Path);
            Assert.Equal(jobDataGroup.eProCogoFEatureLine, db.GetPolyline("K")[PolylineAttributes.DataGroup]);
            Assert.Equal(jobPointSubType.eSTProFeatureLinePoint, ((JOB_POINT_RECORD_TYPE)db.GetPointByName("1")[PointAttributes.RecordType]).SubType);
            Assert.Equal("K", db.GetPointByName("2")[PointAttributes.Description]);
        }

        [Fact]
        public void CrossingLinesAndTooFewPointsAreRefused()
        {
            // E to F crosses L1 at (50, 0); A C D B crosses itself at (50, 25); a closed outer
            // boundary of two points is refused.
            string output = ShellRun.Run(Job, "createline K1 breakline E F\ncreateline K2 breakline A C D B\ncreateline K3 outerboundary A C");
            Assert.Contains("error: Line Cross Another Line", output);
            Assert.Contains("error: Line Cross Itself", output);
            Assert.Contains("error: a closed line needs three points", output);
        }

        [Fact]
        public void DeletingAPointOnALineJoinsItsNeighbours()
        {
            string output = ShellRun.Run(Job, "delete A\ndelete A online\nlines\ndelete L2 withpoints\npoints");
            Assert.Contains("error: point A is on a line (online lets it go)", output);
            Assert.Contains("deleted 1 points and 1 lines", output);
            // Dropping A leaves L1 one point, so L1 goes; L2 loses its start and end and closes
            // again on B.
            Assert.Contains("L2: B C D B (3 segments)", output);
            Assert.Contains("deleted 3 points and 1 lines", output);
            Assert.DoesNotContain("\nB  E", output.Replace("\r", ""));
        }

        [Fact]
        public void TempLineClosesOnItsFirstPoint()
        {
            string output = ShellRun.Run(Job, "templine A B C A");
            // 100 + 50 + √(100² + 50²) = 261.803, with C at station 150.
            Assert.Contains("length 261.803 m", output);
            Assert.Contains("station 150.000  C", output);
        }

        [Fact]
        public void TempLineClosedOnceIsNotClosedAgain()
        {
            string output = ShellRun.Run(Job, "templine A B C A A");
            // The repeated A adds no second closing station.
            Assert.Single(output.Split('\n'), line => line.StartsWith("station 261.803  A"));
        }

        [Fact]
        public void ArcCentreFlipsAndTheArcIsSavedAsDxf()
        {
            string output = ShellRun.Run(Job + "point H 100 100\n", "arc D G radius 50\narc D G radius 50 flip dxf arc.dxf R1\narc A B H dxf arc2.dxf R2");
            // The chord D to G is 50 long on x = 0; radius 50 sets the centre 43.301 off its
            // midpoint (0, 75), west first and east with flip.
            Assert.Contains("centre E -43.301  N 75.000", output);
            Assert.Contains("centre E 43.301  N 75.000", output);
            string dxf = File.ReadAllText(Path.Combine(Path.GetDirectoryName(SCS900ShapeObjectDB.Instance.FileName), "arc.dxf")).Replace("\r", "");
            // From (43.301, 75), G lies at 150° and D at 210°; groups 10, 20 and 30 hold the
            // centre, 40 the radius, and 50 and 51 the start and end angles.
            Assert.Contains("0\nARC\n8\nR1\n10\n43.301\n20\n75.000\n30\n0.000\n40\n50.000\n50\n150.000\n51\n210.000\n", dxf);
            // The arc from A to B through H runs clockwise, so anticlockwise from B's angle to A's.
            dxf = File.ReadAllText(Path.Combine(Path.GetDirectoryName(SCS900ShapeObjectDB.Instance.FileName), "arc2.dxf")).Replace("\r", "");
            // A, B and H lie on the circle about (50, 50) of radius 70.711, with B at 315° and A
            // at 225°.
            Assert.Contains("0\nARC\n8\nR2\n10\n50.000\n20\n50.000\n30\n0.000\n40\n70.711\n50\n315.000\n51\n225.000\n", dxf);
            Assert.EndsWith("0\nEOF\n", dxf);
        }

        [Fact]
        public void CircleThroughAPointIsSavedAsDxf()
        {
            string output = ShellRun.Run(Job, "circle C A dxf c.dxf");
            // A lies √(100² + 50²) = 111.803 from the centre C.
            Assert.Contains("radius 111.803 m", output);
            string dxf = File.ReadAllText(Path.Combine(Path.GetDirectoryName(SCS900ShapeObjectDB.Instance.FileName), "c.dxf")).Replace("\r", "");
            Assert.Contains("0\nCIRCLE\n8\nc\n62\n7\n10\n100.000\n20\n50.000\n30\n0.000\n40\n111.803\n", dxf);
        }
    }
}
