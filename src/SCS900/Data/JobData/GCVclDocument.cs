/*
 * Reads and writes the job file's utility design records, keeping nodes and pipes in one list in
 * the order they are read. ReadRecord picks the record kind from its first field; a pipe's end
 * nodes and a criterion's object must already be in the list, since those records look up names in
 * it. Write puts out all nodes, then all pipes, then every object's criteria, an order that reads
 * back the same way. Numbers are parsed and written with the invariant culture, and orientations
 * are held in radians but given in degrees in the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// The utility design of the job, from its records in the job file:
    /// "node NAME E N Z [TYPE]", "pipe NAME FROM TO [DIAMETER]" and
    /// "criterion OBJECT KIND DESIGN|- TOLERANCE|-" (orientations in degrees).
    /// </summary>
    public class GCVclDocument : IGCVclDocument
    {
        /// <summary>
        /// Nodes and pipes share one set of names: Add refuses a name that either kind already
        /// uses.
        /// </summary>
        private readonly List<IGCUtilityObject> objects = new List<IGCUtilityObject>();

        public IGCUtilityObject GetUtilityObject(string name)
        {
            // Searches the list in order; null when no node or pipe has the name.
            return objects.FirstOrDefault(o => Name(o) == name);
        }

        private static string Name(IGCUtilityObject utilityObject)
        {
            GCUtilityNode node = utilityObject as GCUtilityNode;
            // Anything that is not a node is cast to a pipe, since only ReadRecord adds to the
            // list and it adds just these two kinds.
            return node != null ? node.Name : ((GCUtilityPipe)utilityObject).Name;
        }

        private static GCUtilityObjectInfo Info(IGCUtilityObject utilityObject)
        {
            GCUtilityNode node = utilityObject as GCUtilityNode;
            return node != null ? node.Info : ((GCUtilityPipe)utilityObject).Info;
        }

        public void Clear()
        {
            objects.Clear();
        }

        /// <summary>Reads a utility design record; false when the record is of another kind.</summary>
        public bool ReadRecord(string[] fields)
        {
            switch (fields[0])
            {
                case "node":
                    // Five fields without a type, six with: "node MH1 1000 2000 50.5" makes a
                    // manhole at E 1000, N 2000, Z 50.5.
                    if (fields.Length < 5 || fields.Length > 6)
                    {
                        throw new FormatException("a node record is: node NAME E N Z [TYPE]");
                    }
                    Add(fields[1], new GCUtilityNode(fields[1], new NLLocation(Number(fields[2]), Number(fields[3]), Number(fields[4])),
                        fields.Length == 6 ? fields[5] : "Manhole"));
                    return true;
                case "pipe":
                    if (fields.Length < 4 || fields.Length > 5)
                    {
                        throw new FormatException("a pipe record is: pipe NAME FROM TO [DIAMETER]");
                    }
                    // Node throws when FROM or TO is not a node read earlier, so a pipe cannot end
                    // on a pipe; a missing diameter is held as the missing-value marker.
                    Add(fields[1], new GCUtilityPipe(fields[1], Node(fields[2]), Node(fields[3]),
                        fields.Length == 5 ? Number(fields[4]) : NLConstants.NL_MISSING_DOUBLE));
                    return true;
                case "criterion":
                    if (fields.Length != 5)
                    {
                        throw new FormatException("a criterion record is: criterion OBJECT KIND DESIGN|- TOLERANCE|-");
                    }
                    IGCUtilityObject owner = GetUtilityObject(fields[1]);
                    if (owner == null)
                    {
                        throw new FormatException("no node or pipe named " + fields[1]);
                    }
                    // Orientation values and tolerances are read in degrees and held in radians:
                    // "criterion MH1 orientation 90 5" holds π/2 and about 0.0873. The criterion's
                    // constructor throws for an unknown kind.
                    double scale = fields[2] == "orientation" ? Math.PI / 180.0 : 1.0;
                    Info(owner).Criteria.Add(new GCInspectionCriterion(owner, fields[1], fields[2], Optional(fields[3], scale), Optional(fields[4], scale)));
                    return true;
                // Any other first field is left for another reader of the job file.
                default:
                    return false;
            }
        }

        /// <summary>Writes the utility design's records.</summary>
        public void Write(TextWriter writer)
        {
            // Nodes go first so that reading back finds each pipe's end nodes; the type is always
            // written, even the default "Manhole".
            foreach (GCUtilityNode node in objects.OfType<GCUtilityNode>())
            {
                writer.WriteLine("node {0} {1} {2} {3} {4}", node.Name, Text(node.Location.x), Text(node.Location.y), Text(node.Location.z), node.Info.ObjectType);
            }
            foreach (GCUtilityPipe pipe in objects.OfType<GCUtilityPipe>())
            {
                // The diameter field is left out for the missing-value marker, which ReadRecord
                // turns back into that marker.
                writer.WriteLine("pipe {0} {1} {2}{3}", pipe.Name, pipe.GetPoint(0).Name, pipe.GetPoint(1).Name,
                    NLConstants.IsMissingValue(pipe.Diameter) ? string.Empty : " " + Text(pipe.Diameter));
            }
            foreach (IGCUtilityObject owner in objects)
            {
                foreach (GCInspectionCriterion criterion in Info(owner).Criteria.OfType<GCInspectionCriterion>())
                {
                    // Radians back to degrees, the inverse of the scale in ReadRecord; a null
                    // design value or tolerance is written as "-".
                    double scale = criterion.Kind == "orientation" ? 180.0 / Math.PI : 1.0;
                    writer.WriteLine("criterion {0} {1} {2} {3}", Name(owner), criterion.Kind, Optional(criterion.DesignValue, scale), Optional(criterion.Tolerance, scale));
                }
            }
        }

        /// <summary>
        /// A duplicate name throws before anything is added, leaving the list as it was.
        /// </summary>
        private void Add(string name, IGCUtilityObject utilityObject)
        {
            if (GetUtilityObject(name) != null)
            {
                throw new FormatException("a node or pipe named " + name + " is in the design already");
            }
            objects.Add(utilityObject);
        }

        private GCUtilityNode Node(string name)
        {
            GCUtilityNode node = GetUtilityObject(name) as GCUtilityNode;
            if (node == null)
            {
                throw new FormatException("no node named " + name);
            }
            return node;
        }

        private static double Number(string text)
        {
            double value;
            // NumberStyles.Float with the invariant culture accepts a sign, a point and an
            // exponent such as "1.5e3", but no thousands separators, whatever the device's
            // culture.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException("not a number: " + text);
            }
            return value;
        }

        private static double? Optional(string text, double scale)
        {
            // "-" gives null; any other text must parse as a number, which is then scaled.
            return text == "-" ? (double?)null : Number(text) * scale;
        }

        private static string Optional(double? value, double scale)
        {
            return value.HasValue ? Text(value.Value * scale) : "-";
        }

        private static string Text(double value)
        {
            // The "R" format writes enough digits for the same double to be read back.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
