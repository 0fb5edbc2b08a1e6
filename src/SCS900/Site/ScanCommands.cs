/*
 * Lays a grid of cells over a face as seen from an instrument station, then guides the user
 * through shooting it one cell at a time. "scan grid" builds the table from four corner points,
 * either named or shot with "at". It then points the shared positionJob at ScanShot, so each later
 * "at" fills the aimed cell and aims at the next. All the scan subcommands share scanTable,
 * scanStation, scanPos and lastScanShot; every subcommand but grid needs a grid already laid, and
 * shooting also needs a cell aimed at. Select and rescan reopen chosen cells, while cells and draw
 * show the table as text or as a PNG picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel.Scanning;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The scanning commands: a grid of cells laid over a face seen from the instrument station,
    /// the cells shot one by one with "at", their coverage, a part selected to rescan, a picture.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>
        /// The corner positions are shot in this order, which is also the order LayGrid hands them
        /// to the scan rectangle: left, right, top, bottom.
        /// </summary>
        private static readonly string[] scanCornerNames = { "left", "right", "top", "bottom" };

        /// <summary>The scanning grid; null until one is laid.</summary>
        private MapGridTable scanTable;

        /// <summary>
        /// The station of the grid laid last; ScanShot runs each sight line from it through the
        /// shot position.
        /// </summary>
        private NLLocation scanStation;

        /// <summary>The cell aimed at, or -1.</summary>
        private int scanPos = -1;

        /// <summary>The last shot, whose depth the aim points take; null before the first.</summary>
        private NLLocation lastScanShot;

        private void AddScanCommands()
        {
            AddCommand("scan", "scan grid [L R T B] from S interval H V [grow] | scan miss | scan cells | scan select P1 P2 …|clear | scan rescan | scan draw FILE.png",
                "a grid of cells over a face seen from S; each \"at\" shoots the cell aimed at", Scan);
        }

        private void Scan(string[] args)
        {
            // With no words, the empty string falls to the default and throws.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "grid": ScanGrid(args.Skip(1).ToList()); break;
                // A miss marks the aimed cell out of boundary with no shot, then moves on just as
                // a shot does.
                case "miss": ScanFill(null, true); break;
                case "cells": ScanCells(); break;
                case "select": ScanSelect(args.Skip(1).ToArray()); break;
                case "rescan": ScanRescan(); break;
                case "draw": ScanDraw(args); break;
                default: throw new CommandException("scan takes grid, miss, cells, select, rescan or draw");
            }
        }

        private MapGridTable ScanGridTable()
        {
            if (scanTable == null)
            {
                throw new CommandException("no scanning grid: lay one with scan grid");
            }
            return scanTable;
        }

        /// <summary>The grid, with a cell aimed at.</summary>
        private MapGridTable AimedGridTable()
        {
            MapGridTable table = ScanGridTable();
            if (!table.IsPosValid(scanPos))
            {
                throw new CommandException("no cell is aimed at");
            }
            return table;
        }

        private static NLLocation Elevated(NLLocation location, string name)
        {
            if (!location.Is3d())
            {
                throw new CommandException(name + " has no elevation");
            }
            return location;
        }

        /// <summary>Lays the grid from named points, or from the next four positions typed with "at".</summary>
        private void ScanGrid(List<string> words)
        {
            bool grow = words.LastOrDefault() == "grow";
            if (grow)
            {
                words.RemoveAt(words.Count - 1);
            }
            // Five words (from S interval H V) give 0, and nine words with four corner names give
            // 4. Any other count fails the first test, so words[from] is never read at a negative
            // index. Example: "A B C D from S interval 2 1" has 9 words, so from is 4.
            int from = words.Count - 5;
            if ((from != 0 && from != 4) || words[from] != "from" || words[from + 2] != "interval")
            {
                throw new CommandException("scan grid takes [L R T B] from S interval H V [grow]");
            }
            // A new grid is begun: until it is laid, shots have no grid to fill.
            scanTable = null;
            storeJob = null;
            // ScanShot is installed at once, but until LayGrid stores a table it throws "no
            // scanning grid".
            positionJob = ScanShot;
            NLLocation station = Elevated(Point(words[from + 1]).Location, "point " + words[from + 1]);
            double h = DistanceArgument(words[from + 3]);
            double v = DistanceArgument(words[from + 4]);
            // Intervals that are zero within the distance tolerance are refused before any table
            // is built.
            if (NLMath.IsZeroDistance(h) || NLMath.IsZeroDistance(v))
            {
                throw new CommandException("the intervals must be positive");
            }
            List<PointLocation> corners = words.Take(from).Select(name =>
            {
                IGCPoint point = Point(name);
                return new PointLocation(Elevated(point.Location, "point " + name), name, Code(point));
            }).ToList();
            // Four named corners lay the grid at once; with none named, the corners come from the
            // next four "at" positions below.
            if (corners.Count == 4)
            {
                LayGrid(corners, station, h, v, grow);
                return;
            }
            // Each "at" adds one corner and prints its name from scanCornerNames. On the fourth,
            // ScanShot is restored before LayGrid runs, so later positions count as shots even if
            // laying fails.
            positionJob = position =>
            {
                corners.Add(new PointLocation(Elevated(position, "the position"), string.Empty, string.Empty));
                output.WriteLine("{0} point {1}", scanCornerNames[corners.Count - 1], PointText(new LocationPoint(position)));
                if (corners.Count == 4)
                {
                    positionJob = ScanShot;
                    LayGrid(corners, station, h, v, grow);
                }
            };
            output.WriteLine("shoot the left, right, top and bottom points");
        }

        private void LayGrid(List<PointLocation> corners, NLLocation station, double h, double v, bool grow)
        {
            LocationRect rect = new LocationRect();
            rect.SetRect(corners[0], corners[1], corners[2], corners[3]);
            MapGridTable table = grow ? new GrowableMapGridTable() : new MapGridTable();
            // A failed setup or build throws before scanTable is assigned, so the grid stays null
            // as ScanGrid left it.
            if (!table.VerifySetup(rect, station) || !table.BuildTable(rect, station, h, v))
            {
                throw new CommandException("the grid cannot be laid: the left and right points must stand apart, and the sight lines from the station to the top and bottom must cross the face");
            }
            scanTable = table;
            scanStation = station;
            // Cleared so the first aim uses the cell's own map location rather than a depth from
            // an earlier grid.
            lastScanShot = null;
            NLExtents extents = table.GetExtents();
            output.WriteLine("grid {0} columns x {1} rows, {2} cells of {3} x {4}", table.GetXSize(), table.GetYSize(), table.GetTotalGrids(),
                ValueText(DoubleFormatTypes.Distance, h), ValueText(DoubleFormatTypes.Distance, v));
            output.WriteLine("size {0} x {1}, elevation {2} to {3}", ValueText(DoubleFormatTypes.Distance, extents.Width),
                ValueText(DoubleFormatTypes.Distance, extents.Height), ValueText(DoubleFormatTypes.Elevation, extents.Bottom), ValueText(DoubleFormatTypes.Elevation, extents.Top));
            output.WriteLine("top " + PointText(new LocationPoint(table.GetScanRect().GetTopPoint().GetLocation())));
            output.WriteLine("bottom " + PointText(new LocationPoint(table.GetScanRect().GetBottomPoint().GetLocation())));
            // Passing -1 asks the table for the first cell to shoot.
            ScanAim(table.GetNextPos(-1));
        }

        /// <summary>Aims at the cell: its corner on the face, or at the depth of the last shot.</summary>
        private void ScanAim(int pos)
        {
            // The position is stored and highlighted even when negative, and AimedGridTable then
            // refuses shots until a cell is aimed at again.
            scanPos = pos;
            scanTable.SetHighlightPos(pos);
            if (pos < 0)
            {
                output.WriteLine("no cell is left to shoot");
                return;
            }
            NLLocation aim;
            if (lastScanShot == null)
            {
                scanTable.GetMapLoc(pos, out aim);
            }
            else
            {
                scanTable.GetProjectedMapLoc(pos, lastScanShot, out aim);
            }
            output.WriteLine("aim at {0}: {1}, {2} cells left", CellName(pos), PointText(new LocationPoint(aim)), scanTable.GetRemainingGrids(pos));
        }

        /// <summary>Rows are counted from 1 at the bottom, columns from 1 at the left as seen from the station.</summary>
        private string CellName(int pos)
        {
            // pos counts along rows: pos = row × XSize + column, both from zero. Example: with 10
            // columns, pos 23 gives row 23/10+1 = 3 and column 23%10+1 = 4.
            return string.Format("row {0} column {1}", pos / scanTable.GetXSize() + 1, pos % scanTable.GetXSize() + 1);
        }

        /// <summary>A shot of the aimed cell: qualified when its sight line crosses the face within the grid.</summary>
        private void ScanShot(NLLocation position)
        {
            MapGridTable table = AimedGridTable();
            Elevated(position, "the position");
            // The cast throws if the table's profile plane is not a VProfilePlane.
            VProfilePlane plane = (VProfilePlane)table.GetProfilePlane();
            NLLocation hit, onFace, shot;
            // The sight line runs from the station through the shot position, and hit is where it
            // meets the plane.
            bool crosses = plane.GetLineIntersection(scanStation, position, out hit);
            // Mapped onto the profile, x is the distance along the face and y the elevation, which
            // are then compared with the grid's extents.
            plane.MapPointOntoProfile(hit, out onFace);
            // The shot mapped the same way gives its own z, and the plane's profile z is
            // subtracted from it to give the depth.
            plane.MapPointOntoProfile(position, out shot);
            NLExtents extents = table.GetExtents();
            // A shot whose sight line misses the plane, or crosses it outside the extents, is
            // still filled, but as rejected.
            bool qualified = crosses && Within(onFace.x, extents.Left, extents.Right) && Within(onFace.y, extents.Bottom, extents.Top);
            if (crosses)
            {
                output.WriteLine("on the face {0} along, elevation {1}", ValueText(DoubleFormatTypes.Distance, onFace.x - extents.Left), ValueText(DoubleFormatTypes.Elevation, onFace.y));
            }
            output.WriteLine("depth behind the face {0}", ValueText(DoubleFormatTypes.Distance, shot.z - plane.GetPlaneProfileZ()));
            // Set before filling, so the aim that ScanFill prints for the next cell already uses
            // this shot.
            lastScanShot = position;
            ScanFill(position, qualified);
        }

        private static bool Within(double value, double low, double high)
        {
            // Both bounds are inclusive, and a value just outside a bound counts as on it when
            // IsSameDistance holds. Example: with Left 0, an x a hair below 0 is within.
            return (value >= low || NLMath.IsSameDistance(value, low)) && (value <= high || NLMath.IsSameDistance(value, high));
        }

        /// <summary>Fills the aimed cell with the shot (null: missed, out of boundary), then aims at the next.</summary>
        private void ScanFill(NLLocation shot, bool qualified)
        {
            MapGridTable table = AimedGridTable();
            // The closed count is taken before filling, so a drop afterwards means the fill opened
            // cells, as a growable table can.
            int closed = table.GetTotalDisabledGrids();
            table.FillGrid(scanPos, shot, qualified);
            output.WriteLine("{0} {1}", CellName(scanPos), shot == null ? "missed: out of boundary" : qualified ? "filled" : "rejected: the sight line passes beside the grid");
            if (closed > table.GetTotalDisabledGrids())
            {
                output.WriteLine("opened {0} cells", closed - table.GetTotalDisabledGrids());
            }
            int next = table.GetNextPos(scanPos);
            // A next position at or before the current one ends the first pass; that is a wrap to
            // an earlier cell, or -1 when none is left.
            if (next <= scanPos)
            {
                table.SetFirstPassFinished();
            }
            ScanAim(next);
        }

        /// <summary>The totals, then one line a row, top first, one character a cell.</summary>
        private void ScanCells()
        {
            MapGridTable table = ScanGridTable();
            output.WriteLine("{0} filled, {1} rejected, {2} missed, {3} closed, {4} selected of {5} cells; all filled: {6}", table.GetTotalFilledGrids(),
                table.GetTotalDisqualifiedGrids(), table.GetTotalOutOfBoundaryGrids(), table.GetTotalDisabledGrids(), table.GetTotalSelectedGrids(),
                table.GetTotalGrids(), table.AreAllGridsFilled() ? "yes" : "no");
            // Rows run top first, so the bottom row, row 1, prints last.
            for (int row = table.GetYSize() - 1; row >= 0; row--)
            {
                NLLocation corner;
                List<int> filled;
                table.GetGridLoc(row, 0, out corner);
                table.GetFilledPosArrayByY(row, out filled);
                StringBuilder cells = new StringBuilder();
                for (int pos = row * table.GetXSize(); pos < (row + 1) * table.GetXSize(); pos++)
                {
                    // Earlier tests win: the aimed cell always shows '@', and a selected cell
                    // shows '*' even when it is filled or rejected.
                    cells.Append(pos == table.GetHighlightPos() ? '@' : table.IsGridSelected(pos) ? '*' : table.IsGridDisqualified(pos) ? 'x'
                        : table.IsGridOutOfBoundary(pos) ? 'o' : table.IsGridFilled(pos) ? '#' : table.IsGridDisabled(pos) ? '-' : '.');
                }
                // The row's elevation is the y of the grid location of its first cell.
                output.WriteLine("row {0,3}  elevation {1}  {2,3} filled  {3}", row + 1, ValueText(DoubleFormatTypes.Elevation, corner.y), filled.Count, cells);
            }
        }

        /// <summary>Selects the cells within the extents that the points give on the face, or clears the selection.</summary>
        private void ScanSelect(string[] names)
        {
            MapGridTable table = ScanGridTable();
            // Only a lone "clear" clears the selection; alongside other words it is read as a
            // point name.
            if (names.Length == 1 && names[0] == "clear")
            {
                table.RemoveAllSelectedGrids();
                table.EnableSelectedGrids(false);
                output.WriteLine("selection cleared");
                // The aim restarts from the first position the table gives, because the set of
                // cells to shoot may have changed.
                ScanAim(table.GetNextPos(-1));
                return;
            }
            if (names.Length < 2)
            {
                throw new CommandException("scan select takes two points or more, or clear");
            }
            List<NLLocation> points = names.Select(name => Elevated(Point(name).Location, "point " + name)).ToList();
            // The points are turned into view extents on the face, and the cells inside those
            // extents become selected.
            table.SelectGridsByBoundingExtents(table.GetProfilePlane().GetViewExtentsFromMapPoints(points));
            output.WriteLine("{0} cells selected", table.GetTotalSelectedGrids());
        }

        private void ScanRescan()
        {
            MapGridTable table = ScanGridTable();
            if (table.GetTotalSelectedGrids() == 0)
            {
                throw new CommandException("select the cells to rescan first");
            }
            // The selected cells lose their fills and are enabled, and the aim restarts at the
            // first cell, so the following shots refill them.
            table.UnfillSelectedGrids();
            table.EnableSelectedGrids(true);
            ScanAim(table.GetNextPos(-1));
        }

        /// <summary>Draws the grid, elevation up, into a PNG picture beside the job file.</summary>
        private void ScanDraw(string[] args)
        {
            MapGridTable table = ScanGridTable();
            // args still holds "draw", so exactly two words mean draw and a file name.
            if (args.Length != 2)
            {
                throw new CommandException("scan draw takes a file name");
            }
            // The name is resolved against the job file's folder; a rooted name replaces that
            // folder, as Path.Combine does.
            string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(db.FileName)), args[1]);
            using (Bitmap bitmap = new Bitmap(400, 300))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                // One pixel less each way, so that the grid's far edges fall inside the picture.
                IGCMapTransformer transformer = new GCMapTransformer(table.GetExtents(), new Size(bitmap.Width - 1, bitmap.Height - 1));
                table.DrawMapGridTable(graphics, transformer, new NLExtents(), Color.Green, Color.Yellow, Color.Blue, Color.Red, Color.Gray, Color.Black);
                // The picture is saved inside the using blocks, before the bitmap and graphics are
                // disposed.
                bitmap.Save(file, ImageFormat.Png);
                output.WriteLine("saved into {0} ({1}x{2})", file, bitmap.Width, bitmap.Height);
            }
        }
    }
}
