/*
 * Each test runs surface commands through ShellRun, on the square job or a one-point job. It
 * checks the reports, the saved job or the written TTM file. planesurface writes a TTM beside the
 * job in the temp folder, and design makes that TTM the job's design surface. The volume, contour
 * and stake commands then work against the design or against the job's own points. A setting
 * changed for a test is restored in finally, since settings outlive a run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The surface jobs through the shell: plane surfaces, the design surface, volumes, contours
    /// and surface stakeout, on a 10 m square with a 3 m peak in its middle.
    /// </summary>
    public class SurfaceTests
    {
        /// <summary>
        /// The four corners sit at Z 0 and P rises 3 m in the centre, so the ground is a square
        /// pyramid. B1 closes back on A.
        /// </summary>
        private const string Peak = "point A 0 0 0\npoint B 10 0 0\npoint C 10 10 0\npoint D 0 10 0\npoint P 5 5 3\nline B1 A B C D A\n";

        /// <summary>A TTM file name that no earlier run has left beside the job.</summary>
        private static string NewSurface()
        {
            // A new GUID per call keeps the TTM name apart from files that earlier runs left in
            // the shared temp folder.
            return Guid.NewGuid().ToString("N") + ".ttm";
        }

        private static string[] DesignElevations(string output)
        {
            // Returns the Design Elev values as text, in the order they were printed.
            return Regex.Matches(output, "Design Elev: (\\S+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void SlopingSurfaceStakedEitherSideOfTheFoldMatchesThePlane()
        {
            string ttm = NewSurface();
            string positions = "at 110 100 49\nat 90 105 49\n";
            // The same two positions are staked first on the plane surface and then on the plane
            // itself, so the four elevations come as two equal pairs.
            string output = ShellRun.Run("point O 100 100 50\n", "planesurface " + ttm + " sloping O 30 2 -5 3\ndesign " + ttm
                + "\nstake surface\n" + positions + "stake plane sloping O 30 2 -5 3\n" + positions);
            string[] elevations = DesignElevations(output);
            Assert.Equal(new[] { "50.360", "49.429", "50.360", "49.429" }, elevations);
        }

        [Fact]
        public void VolumesOfThePeakAgainstItsBaseAnElevationAndALevelDesign()
        {
            string ttm = NewSurface();
            string output = ShellRun.Run(Peak, "volume stockpile B1\nvolume elevation 3 B1\nplanesurface " + ttm + " level 1\ndesign " + ttm
                + "\nvolume design B1\nvolume design B1 offset -1 factor 0.25");
            // Splitting on the report heading leaves the text before the first report in
            // reports[0]. reports[1] to reports[4] then follow the four volume commands.
            string[] reports = output.Split(new[] { "Compute Volume" }, StringSplitOptions.None);
            // The pyramid holds 100 x 3 / 3 = 100.
            Assert.Contains("Total Cut Volume: 100.000", reports[1]);
            // Each of the four faces is a triangle with base 10 and slant height sqrt(5^2 + 3^2) =
            // 5.831, so the area is 4 x 29.155 = 116.619.
            Assert.Contains("Surface Area: 116.619", reports[1]);
            Assert.Contains("Base Area: 100.000", reports[1]);
            // Filling the 10 x 10 box up to elevation 3 takes the box's 300 less the pyramid's
            // 100.
            Assert.Contains("Total Fill Volume: 200.000", reports[2]);
            // Above the level 1 design the peak is a pyramid 2 high on a base of (2/3)^2 x 100,
            // which gives 29.630. Below the design, the 100 box less the 70.370 of pyramid under 1
            // is also 29.630.
            Assert.Contains("Total Cut Volume: 29.630", reports[3]);
            Assert.Contains("Total Fill Volume: 29.630", reports[3]);
            // Offset -1 lowers the design to 0, so the cut is the whole 100. 125 is that figure
            // raised by the 0.25 factor.
            Assert.Contains("Total Cut Volume: 125.000", reports[4]);
            Assert.Contains("Entered Vertical Offset: -1.000", reports[4]);
        }

        [Fact]
        public void ContoursOfThePeak()
        {
            string output = ShellRun.Run(Peak, "contours 1");
            Assert.Contains("minimum interval: 0.150", output);
            Assert.Contains("polyline (0.000, 10.000) (0.000, 0.000) (10.000, 0.000) (10.000, 10.000) (0.000, 10.000) Black", output);
            // Only 1 and 2 are drawn, because 0 is the boundary and 3 is only the peak point.
            Assert.Equal(new[] { "1.000", "2.000" }, Regex.Matches(output, "elevation (\\S+)").Cast<Match>().Select(m => m.Groups[1].Value));
            // C has no elevation, so only two 3D points remain and no surface can form.
            Assert.Contains("error: Failed To Create Surface", ShellRun.Run("point A 0 0 0\npoint B 10 0 0\npoint C 10 10\n", "contours"));
        }

        [Fact]
        public void ContoursKeepBreaklinesAndTheirElevations()
        {
            // Breakline K joins the raised corners B and D, so the triangles meet along it. The
            // contour at 1 crosses A-D and A-B at their midpoints, and crosses halfway along the
            // line from A to K's middle, (5, 5, 2).
            string ridge = ShellRun.Run("point A 0 0 0\npoint B 10 0 2\npoint C 10 10 0\npoint D 0 10 2\nline K B D\n"
                + "attribute line K DataGroup eProCogoBreakline\n", "contours 1");
            Assert.Contains("polyline (0.000, 5.000) (2.500, 2.500) (5.000, 0.000) elevation 1.000", ridge);
            // With outer boundary Q R S T the surface is the diamond |x - 5| + |y - 5| <= 5. M at
            // (2, 2) scores 6 by that measure, so it falls outside along with the corners.
            string diamond = ShellRun.Run(Peak + "point Q 5 0 0\npoint R 10 5 0\npoint S 5 10 0\npoint T 0 5 0\npoint M 2 2 0.5\nline OB Q R S T Q\n"
                + "attribute line OB DataGroup eProCogoOuterBoundaryLine\n", "contours 1");
            // The contour at 1 lies a third of the way from T, and from Q, toward the peak P at Z
            // 3.
            Assert.Contains("(1.667, 5.000) (3.333, 3.333) (5.000, 1.667)", diamond);
        }

        [Fact]
        public void SurfacePointStakedAtAnOffsetIsStoredAndReported()
        {
            string ttm = NewSurface();
            // A vertical surface offset of 0.1 lifts the level 1 design to 1.1, both while staking
            // and in the stored point's report.
            MeasurementSettingWorkflowArgs.SurfaceOffset.Set("0.1");
            try
            {
                string output = ShellRun.Run(Peak, "planesurface " + ttm + " level 1\ndesign " + ttm + "\nstake surface\nat 5 5 3\nstore S1\nreport S1");
                Assert.Equal(new[] { "1.100", "1.100" }, DesignElevations(output));
                // The surface offset lines appear twice, once while staking and once in report S1.
                Assert.Equal(2, Regex.Matches(output, "Surface Offset: 0.100\n *Surface Offset Type: Vertical").Count);
                Assert.Contains("Point Name: S1", output);
            }
            finally
            {
                MeasurementSettingWorkflowArgs.SurfaceOffset.Set("0");
            }
        }

        [Fact]
        public void OpenBoundaryIsClosedOnlyWhenAskedAndNotAcrossALine()
        {
            // Dropping the closing A leaves B1 open, running from A round to D.
            string open = Peak.Replace("C D A", "C D");
            Assert.Contains("error: line B1 is open: close closes it", ShellRun.Run(open, "volume stockpile B1"));
            Assert.Contains("Total Cut Volume: 100.000", ShellRun.Run(open, "volume stockpile B1 close"));
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            db.Open(db.FileName);
            // Reopening the job shows that close wrote the closed path back to the file.
            Assert.Equal("A B C D A", db.GetPolyline("B1").Path);
            // The closing edge from D to A runs along E 0 from N 10 to N 0, and X from (-5, 5) to
            // (5, 5.5) crosses it.
            Assert.Contains("error: Cannot Close Line Crossing Surface", ShellRun.Run(open + "point E -5 5\npoint F 5 5.5\nline X E F\n", "volume stockpile B1 close"));
        }

        [Fact]
        public void FlatOrTwoPointBoundariesAreRefused()
        {
            // These points carry no elevations, so the boundary is flat. The second line, T, has
            // only two points to close.
            Assert.Contains("error: 2D Boundary For Volume", ShellRun.Run("point A 0 0\npoint B 10 0\npoint C 10 10\nline L A B C A\n", "volume stockpile L"));
            Assert.Contains("error: Cannot close a line of fewer than 3 points", ShellRun.Run(Peak + "line T A B\n", "volume stockpile T close"));
        }

        [Fact]
        public void BoundaryOffTheDesignIsAStockpile()
        {
            string ttm = NewSurface();
            // Centred on E 5000 N 5000, the design lies far from the 10 m square, so the volume
            // falls back to a stockpile over the boundary.
            string output = ShellRun.Run(Peak, "planesurface " + ttm + " level 1 centre 5000 5000\ndesign " + ttm + "\nvolume design B1");
            Assert.Contains("note: Volume Boundary Outside Design", output);
            Assert.Contains("Volume Type: Stockpile Volume", output);
            Assert.Contains("Total Cut Volume: 100.000", output);
        }

        [Fact]
        public void PlaneSurfaceReplacesAnExistingFileAndStakingNeedsTheSurface()
        {
            string ttm = NewSurface();
            // The first stake surface comes before any design. The second planesurface writes over
            // the same file.
            string output = ShellRun.Run(Peak, "stake surface\nplanesurface " + ttm + " level 1\nplanesurface " + ttm + " level 2\ndesign " + ttm
                + "\nstake surface\nat 5000 5000 1");
            Assert.Contains("error: the job has no design surface: design FILE sets one", output);
            Assert.DoesNotContain("error: Failed To Save To File", output);
            Assert.Contains("error: the position is off the design surface " + ttm, output);
            // The file's first vertex carries Z 2, the second plane's level, so the rewrite took
            // effect.
            Assert.StartsWith("vertex -1995 2005 2", File.ReadAllText(Path.Combine(Path.GetTempPath(), ttm)));
        }

        [Fact]
        public void PlaneSurfaceOntoAFolderFailsAndKeepsTheFolder()
        {
            // The folder takes a surface name, so planesurface aims its file at an existing
            // directory.
            string folder = Path.Combine(Path.GetTempPath(), NewSurface());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "inside.txt"), "kept");
            string output = ShellRun.Run(Peak, "planesurface " + Path.GetFileName(folder) + " level 1");
            Assert.Contains("error: Failed To Save To File", output);
            Assert.True(File.Exists(Path.Combine(folder, "inside.txt")));
            // The recursive delete removes the folder and its file from the shared temp folder.
            Directory.Delete(folder, true);
        }
    }
}
