/*
 * Each test drives the template editor through ShellRun on road R and checks the printed node
 * lists, the section map and the saved job. templates R loads the road's templates, and template
 * edit opens one; the node, tie and save commands need that step first. node pick, add, delete and
 * next move through the nodes, and template save or export writes them out. A saved template line
 * gives each node a width and a slope in percent, which templates R turns back into offsets and
 * elevations.
 */
using System.IO;
using Brimeto.SCS900.Data.DataManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The road template jobs through the shell, on road R running north-east (off the grid axes)
    /// from station 0 at elevation 100, rising 2 % (with template T1 at station 0 in Job).
    /// </summary>
    public class TemplateTests
    {
        /// <summary>
        /// R starts at E 1000 N 2000 on bearing 45 for 100 m and rises from 100 to 102, a 2 %
        /// grade. Station 50 is therefore 35.355 further in both E and N, at Z 101.
        /// </summary>
        private const string Road = "hal R pob 0 1000 2000\nhal R line 45 100\nval R 0 100\nval R 100 102\n";

        /// <summary>
        /// EP is 3.5 wide at -2 % and SH is 1.5 wide at -15.333333 %. Those are rises of -0.07 and
        /// -0.23, reaching -0.3 at offset 5 on each side.
        /// </summary>
        private const string Job = Road + "template T1 left EP 3.5 -2 SH 1.5 -15.333333 cut 50 fill 50\n"
            + "template T1 right EP 3.5 -2 SH 1.5 -15.333333 cut 50 fill 50\ntemplatestation R 0 T1\n";

        [Fact]
        public void TemplateIsMadeNodeByNodeSavedIntoTheRoadAndReadBack()
        {
            // Nodes are typed as a width and a rise. template copy right mirrors the right side
            // onto the left before the save.
            string output = ShellRun.Run(Road, "templates R\ntemplate edit\nnode add EP 3.5 -0.07 right\nnode add SH 1.5 -0.23\n"
                + "tie 50 -50\ntemplate copy right\ntemplate save T1");
            Assert.Contains("template (new) at station 0.000\n* CL     offset 0.000  rise 0.000\n", output);
            Assert.Contains("* SH     offset 5.000  rise -0.300\n  tie right: cut 50.00%  fill -50.00%\n", output);
            string saved = File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName);
            // The save turns each rise into a percent of its width: -0.07 / 3.5 = -2 and -0.23 /
            // 1.5 = -15.333333.
            Assert.Contains("template T1 left EP 3.5 -2 SH 1.5 -15.333333 cut 50 fill 50\n", saved);
            Assert.Contains("template T1 right EP 3.5 -2 SH 1.5 -15.333333 cut 50 fill 50\n", saved);
            Assert.Contains("templatestation R 0 T1", saved);
            output = ShellRun.Run(saved, "templates R");
            // Read back at station 0 on elevation 100, EP sits at 99.93 and SH at 99.7, with left
            // offsets shown negative.
            Assert.Contains("templates: T1\n  SH     offset -5.000  elevation 99.700\n  EP     offset -3.500  elevation 99.930\n", output);
        }

        [Fact]
        public void VerticalNodeKeepsItsRiseInTheSavedTemplate()
        {
            ShellRun.Run(Road, "templates R\ntemplate edit\nnode add EP 3.5 -0.07 right\nnode add KB 0 0.15\ntemplate save T1");
            string saved = File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName);
            // KB has zero width, so no percent can hold its rise, and the saved line keeps 0.15 as
            // a rise.
            Assert.Contains("template T1 right EP 3.5 -2 KB 0 0.15\n", saved);
            // 100 - 0.07 + 0.15 = 100.08.
            Assert.Contains("  KB     offset 3.500  elevation 100.080\n", ShellRun.Run(saved, "templates R"));
        }

        [Fact]
        public void NodeAddedMovesTheOuterNodesAndTieOutDeleteAndUndoRestore()
        {
            // Echo is on, so each command heads its own output and the asserts can tell the
            // listings apart.
            string output = ShellRun.Run(Job, "templates R\ntemplate edit\nnode pick 3.5 99.93\nnode add X 1 0\nmap section\nnode delete\ntemplate undo\nnode next", true).Replace("\r", "");
            // X is added after the picked EP at offset 3.5. It sits 1 m further out and flat, and
            // pushes SH from 5 to 6.
            Assert.Contains("* X      offset 4.500  rise -0.070\n  SH     offset 6.000  rise -0.300\n", output);
            // The extents hold every node though the section runs off the grid axes.
            Assert.Contains("extents offset -5.000 to 6.000  elevation 99.700 to 100.000\npoint X (4.500, 99.930) width 5 Red selected\n", output);
            // Both tie rays start at SH. 1.107149 is atan 2, a 50 % slope measured from the
            // vertical, and 2.034444 is pi less that.
            Assert.Contains("ray (6.000, 99.700) azimuth 2.034444 Blue\nray (6.000, 99.700) azimuth 1.107149 Red\n", output);
            // Delete removes the selected X, pulls SH back to 5 and selects EP. Undo then restores
            // X along with its selection.
            Assert.Contains("> node delete\n  SH     offset -5.000  rise -0.300\n  EP     offset -3.500  rise -0.070\n  CL     offset 0.000  rise 0.000\n"
                + "* EP     offset 3.500  rise -0.070\n  SH     offset 5.000  rise -0.300\n", output);
            Assert.Contains("> template undo\n  SH     offset -5.000  rise -0.300\n  EP     offset -3.500  rise -0.070\n  CL     offset 0.000  rise 0.000\n"
                + "  EP     offset 3.500  rise -0.070\n* X      offset 4.500  rise -0.070\n", output);
            // node next moves the selection from X to SH.
            Assert.Contains("> node next\n  SH     offset -5.000  rise -0.300\n  EP     offset -3.500  rise -0.070\n  CL     offset 0.000  rise 0.000\n"
                + "  EP     offset 3.500  rise -0.070\n  X      offset 4.500  rise -0.070\n* SH     offset 6.000  rise -0.300\n", output);
        }

        [Fact]
        public void TieSlopesOfThePickedNodesSideAreSetReadAndSaved()
        {
            // tie with no figures prints the picked side's slopes. After the centre line is
            // picked, tie 40 - sets the right cut to 40 and clears the fill.
            string output = ShellRun.Run(Job, "templates R\ntemplate edit\nnode pick -3.5 99.93\ntie\nnode pick 0 100\ntie 40 -\ntemplate save");
            Assert.Contains("tie left: cut 50.00%  fill -50.00%\n", output);
            Assert.Contains("  tie right: cut 40.00%  fill -\ntie right: cut 40.00%  fill -\n", output);
            // With the fill cleared, the saved right line ends at cut 40.
            Assert.Contains("template T1 right EP 3.5 -2 SH 1.5 -15.333333 cut 40\n", File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName));
        }

        [Fact]
        public void ExportStoresTheEditUnderANameAndImportTakesIt()
        {
            // The edited T1, with Y added, is exported as T2. A new template at station 50 then
            // imports it, so its save needs no name.
            string output = ShellRun.Run(Job, "templates R\ntemplate edit\nnode pick 5 99.7\nnode add Y 2 -0.1\ntemplate export T2\n"
                + "station 50\ntemplate edit\ntemplate import T2\ntemplate save");
            Assert.Contains("template T2 saved\n", output);
            Assert.Contains("template (new) at station 50.000\n* CL     offset 0.000  rise 0.000\n", output);
            Assert.Contains("  SH     offset 5.000  rise -0.300\n* Y      offset 7.000  rise -0.400\n", output);
            Assert.Contains("template T2 saved at station 50.000\nstation 50.000  E 1035.355  N 2035.355  Z 101.000\ntemplates: T2", output);
            string saved = File.ReadAllText(SCS900ShapeObjectDB.Instance.FileName);
            Assert.Contains("template T1 right EP 3.5 -2 SH 1.5 -15.333333 cut 50 fill 50\n", saved);
            // Y adds 2 m at a rise of -0.1, which is -5 %, and the original T1 line is kept.
            Assert.Contains("template T2 right EP 3.5 -2 SH 1.5 -15.333333 Y 2 -5 cut 50 fill 50\n", saved);
            Assert.Contains("templatestation R 0 T1\ntemplatestation R 50 T2", saved);
        }

        [Fact]
        public void CentreLineDeleteUnchangedOrUnnamedSaveAndStepsOnTheCentreLineAloneAreRefused()
        {
            // node pick before template edit, deleting the centre line node, and saving with no
            // change each fail.
            string output = ShellRun.Run(Job, "node pick 0 100\ntemplates R\ntemplate edit\nnode pick 0 100\nnode delete\ntemplate save");
            Assert.Contains("error: edit a template first (template edit)", output);
            Assert.Contains("error: the centre line node is not deleted", output);
            Assert.Contains("error: the template is unchanged, or holds the centre line node alone", output);
            // On R with no templates, the new template starts from the centre line node alone.
            // node next there fails, and saving it without a name fails.
            output = ShellRun.Run(Road, "templates R\ntemplate edit\nnode next\nnode add EP 3 0\ntemplate save");
            Assert.Contains("error: the template holds the centre line node alone", output);
            Assert.Contains("error: a new template takes a name (template save NAME)", output);
        }

        [Fact]
        public void NodeAddedLeftAtTheCentreLineOfALeftSideKeepsTheTie()
        {
            string output = ShellRun.Run(Road, "templates R\ntemplate edit\nnode add EP 3.5 -0.07 left\ntie 50 -50\nnode pick 0 100\nnode add X 1 0 left");
            // X goes 1 m outward from the centre line on the left, so EP moves from -3.5 to -4.5
            // and the left tie stays.
            Assert.Contains("  EP     offset -4.500  rise -0.070\n* X      offset -1.000  rise 0.000\n  CL     offset 0.000  rise 0.000\n  tie left: cut 50.00%  fill -50.00%\n", output);
        }
    }
}
