/*
 * Exercises SCS900ShapeObjectDB's job file directly: a save and reopen keeps coordinates, codes
 * and line paths, a bad record throws naming its line, and a missing file is created.
 */
using System;
using System.IO;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Xunit;

namespace Tests
{
    public class JobFileTests
    {
        [Fact]
        public void JobFileRoundTrip()
        {
            string file = Path.GetTempFileName();
            // "#" starts a comment anywhere on a line, and a word after E N is a code, as for C.
            File.WriteAllText(file, "# job\npoint A 1.25 2 3 CP\npoint B 4 5   # no elevation\npoint C 7 8 KERB\nline L A B arc 5 right C through A B\n");
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            db.Open(file);
            db.Save();
            db.Open(file);
            Assert.Equal(1.25, db.GetPointByName("A").Location.x);
            Assert.Equal(3, db.GetPointByName("A").Location.z);
            Assert.Equal("CP", db.GetPointByName("A").Code);
            Assert.Equal(NLConstants.NL_MISSING_DOUBLE, db.GetPointByName("B").Location.z);
            Assert.Null(db.GetPointByName("B").Code);
            Assert.Equal("KERB", db.GetPointByName("C").Code);
            // The path text survives as written; index 1 is the arc from B to C, the second
            // segment, so GetSegment counts from 0.
            Assert.Equal("A B arc 5 right C through A B", db.GetPolyline("L").Path);
            Assert.Equal(5, ((IGCArcSegment)db.GetPolyline("L").GetSegment(1)).Radius, 9);
            Assert.Equal("C", db.GetPolyline("L").GetSegment(1).Point2.Name);
        }

        [Fact]
        public void BadRecordNamesItsLine()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "point A 1 2\nline L A Z\n");
            FormatException e = Assert.Throws<FormatException>(() => SCS900ShapeObjectDB.Instance.Open(file));
            // The message carries ":2:" because the bad line record is the file's second line.
            Assert.Contains(":2: no point named Z", e.Message);
        }

        [Fact]
        public void MissingJobFileIsCreated()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".job");
            SCS900ShapeObjectDB.Instance.Open(file);
            Assert.True(File.Exists(file));
        }
    }
}
