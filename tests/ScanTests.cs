/*
 * Each test writes the wall job, runs scan commands through ShellRun, and checks the shell's
 * printed text or the picture it saves. Shots typed with "at" are carried onto the wall face along
 * the sight line from the station. They fill or reject the aimed cell, and the aim then moves on
 * to another open cell. A grid laid with grow opens cells as shots land, and a selection keeps the
 * aim inside its cells.
 */
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Brimeto.SCS900.Data.DataManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scanning jobs through the shell: a 10 m wall along N 200, seen from S 20 m south of it,
    /// with a top point set back behind it.
    /// </summary>
    public class ScanTests
    {
        /// <summary>
        /// N has no elevation, so a grid laid through it must fail. C1 and C2 lie on the face and
        /// bound the rescan selection.
        /// </summary>
        private const string Job = "point L 100 200 0\npoint R 110 200 0\npoint T 105 205 4.5\npoint B 105 200 0\n"
            + "point S 105 180 2\npoint C1 103 200 1.5\npoint C2 106 200 2.5\npoint N 105 180\n";

        /// <summary>
        /// The face runs 10 m from L to R along N 200 and up to the top's projected 4.0 m, cut into
        /// 2 m columns and 1 m rows.
        /// </summary>
        private const string Grid = "scan grid L R T B from S interval 2 1";

        [Fact]
        public void GridOverTheWallFindsTheTopAlongTheSightLine()
        {
            string output = ShellRun.Run(Job, Grid);
            // Six 2 m columns span 12 m over the 10 m wall, and five 1 m rows span 5 m over the
            // 4.0 m top, which gives the 12 x 5 size.
            Assert.Contains("grid 6 columns x 5 rows, 30 cells of 2.000 x 1.000", output);
            Assert.Contains("size 12.000 x 5.000, elevation 0.000 to 5.000", output);
            // T lies 5 m behind the face. The sight line from S (Z 2) to T climbs 2.5 over 25 m
            // north, so at the face, 20 m out, it reaches 2 + 0.8 x 2.5 = 4.0.
            Assert.Contains("top E 105.000  N 200.000  Z 4.000", output);
            // The first aim is the lower left corner of the grid, which is L itself.
            Assert.Contains("aim at row 1 column 1: E 100.000  N 200.000  Z 0.000, 30 cells left", output);
        }

        [Fact]
        public void ShotsFillRejectOrMissTheAimedCell()
        {
            // The first four shots repeat the coordinates of L, R, T and B, so the grid matches
            // the one laid from the points.
            string output = ShellRun.Run(Job, "scan grid from S interval 2 1\nat 100 200 0\nat 110 200 0\nat 105 205 4.5\nat 105 200 0\n"
                + "at 102.05 200.3 0.1\nat 120 200 0\nscan miss\nscan cells");
            Assert.Contains("30 cells", output);
            // From S the shot lies 2.95 west, 20.3 north and 1.9 down. Scaling by 20/20.3 to reach
            // the face gives E 102.094 (2.094 from L) and Z 2 - 1.872 = 0.128.
            Assert.Contains("on the face 2.094 along, elevation 0.128", output);
            Assert.Contains("depth behind the face 0.300", output);
            // The next aim's northing is 200.300, the face plus the 0.3 depth the shot showed.
            Assert.Contains("aim at row 1 column 2: E 102.000  N 200.300  Z 0.000, 29 cells left", output);
            Assert.Contains("row 1 column 2 rejected: the sight line passes beside the grid", output);
            Assert.Contains("row 1 column 3 missed: out of boundary", output);
            Assert.Contains("2 filled, 1 rejected, 1 missed, 0 closed, 0 selected of 30 cells; all filled: no", output);
            // Each row line shows one mark per column, six here. Row 5 stays all dots because no
            // shot reached it.
            Assert.Contains("row   1  elevation 0.000    2 filled  #xo@..", output);
            Assert.Contains("row   5  elevation 4.000    0 filled  ......", output);
        }

        [Fact]
        public void GrowableGridOpensTheBottomRowThenTheShotsNeighbours()
        {
            string output = ShellRun.Run(Job, Grid + " grow\nscan cells\nat 102 200 0\nat 104 200 0\nscan cells");
            // With grow only the six bottom cells start open, which leaves 24 of the 30 cells
            // closed.
            Assert.Contains("0 filled, 0 rejected, 0 missed, 24 closed", output);
            Assert.Contains("row   2  elevation 1.000    0 filled  ------", output);
            // The first shot fills row 1 column 1 and opens two cells. After both shots the first
            // three cells of row 2 are open.
            Assert.Contains("row 1 column 1 filled\nopened 2 cells", output.Replace("\r", ""));
            Assert.Contains("row   2  elevation 1.000    0 filled  ...---", output);
        }

        [Fact]
        public void RescanAimsOnlyAtTheSelectedCells()
        {
            // C1 (E 103, Z 1.5) and C2 (E 106, Z 2.5) span columns 2 and 3 and rows 2 and 3. That
            // makes four cells, each filled by one of the four shots.
            string output = ShellRun.Run(Job, Grid + "\nscan select C1 C2\nscan rescan\nat 102 200 1\nat 104 200 1\nat 102 200 2\nat 104 200 2\nscan select clear");
            Assert.Contains("4 cells selected", output);
            Assert.Contains("aim at row 2 column 2: E 102.000  N 200.000  Z 1.000", output);
            Assert.Contains("aim at row 3 column 3: E 104.000  N 200.000  Z 2.000", output);
            Assert.Contains("row 3 column 3 filled\nno cell is left to shoot", output.Replace("\r", ""));
            // Clearing the selection returns the aim to the first cell of the whole grid.
            Assert.Contains("selection cleared\naim at row 1 column 1", output.Replace("\r", ""));
        }

        [Fact]
        public void DrawingShowsAFilledCellBesideTheJob()
        {
            ShellRun.Run(Job, Grid + "\nat 100 200 0\nscan draw wall.png");
            // The picture is written beside the job file, which ShellRun places in the temp
            // folder.
            string file = Path.Combine(Path.GetDirectoryName(SCS900ShapeObjectDB.Instance.FileName), "wall.png");
            using (Bitmap bitmap = new Bitmap(file))
            {
                // 400 pixels across the 12 m grid is about 33 pixels a metre.
                Assert.Equal(new Size(400, 300), bitmap.Size);
                // The wall fits the picture's width; the first cell is its lower left, 66 pixels wide and 33 high.
                Assert.Equal(Color.Green.ToArgb(), bitmap.GetPixel(33, 216).ToArgb());
                // Pixel row 150 lies more than one 33-pixel row above 216, outside the shot cell.
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(33, 150).ToArgb());
            }
            // The picture sits in the shared temp folder, so the test removes it.
            File.Delete(file);
        }

        [Fact]
        public void GridNeedsAStationOffTheFaceTwoEndsElevationsAndIntervals()
        {
            // The run opens with a shot and two scan commands before any grid. Four lays then
            // fail: station B on the face, L at both ends, a zero interval and the elevationless
            // N. The good grid and a shot without elevation follow.
            string output = ShellRun.Run(Job, "at 100 200 0\nscan miss\nscan draw x.png\nscan grid L R T B from B interval 2 1\nat 100 200 0\n"
                + "scan grid L L T B from S interval 2 1\nscan grid L R T B from S interval 0 1\nscan grid L R T N from S interval 2 1\n" + Grid + "\nat 102 200");
            Assert.Contains("position E 100.000  N 200.000  Z 0.000", output);
            // The no-grid message appears three times and the failed-lay message twice.
            Assert.Equal(3, Regex.Matches(output, "error: no scanning grid: lay one with scan grid").Count);
            Assert.Equal(2, Regex.Matches(output, "error: the grid cannot be laid").Count);
            Assert.Contains("error: the intervals must be positive", output);
            Assert.Contains("error: point N has no elevation", output);
            Assert.Contains("error: the position has no elevation", output);
        }
    }
}
