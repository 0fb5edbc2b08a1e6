using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// The inspections of the job: the object being inspected, and the criteria collections and
    /// criteria that inspection results refer to by number. The job file keeps these as
    /// "inspection collection ID PROJECT OBJECT TYPE NETWORK" and
    /// "inspection criterion ID COLLECTION GUID QUESTION…".
    /// </summary>
    public class InspectionDataManager
    {
        private readonly List<string[]> collections = new List<string[]>();
        private readonly List<string[]> criteria = new List<string[]>();

        /// <summary>The utility object being inspected, or null.</summary>
        public IGCUtilityObject ActiveObject { get; set; }

        /// <summary>True when the shot reaches the pipe's end node, within the horizontal check tolerance.</summary>
        public bool IsPipeInspectionToBecomeComplete(IGCUtilityLinePolyline pipe, NLLocation shotLocation)
        {
            return pipe != null && shotLocation.Inverse(pipe.GetPoint(pipe.PointCount - 1).Location) <= CheckSettingArgs.HorizontalTolerance.DoubleValue;
        }

        public uint AddInspectionCriteriaCollection(JOB_VCL_OBJ_REF objectRef, string objectType, string networkType)
        {
            collections.Add(new[] { Id(collections.Count + 1), objectRef.gProject.ToString(), objectRef.gObject.ToString(), objectType, networkType });
            return (uint)collections.Count;
        }

        public uint AddInspectionCriterion(uint collectionId, Guid criterionGuid, string question)
        {
            criteria.Add(new[] { Id(criteria.Count + 1), Id((int)collectionId), criterionGuid.ToString(), question });
            return (uint)criteria.Count;
        }

        private static string Id(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        public void Clear()
        {
            ActiveObject = null;
            collections.Clear();
            criteria.Clear();
        }

        /// <summary>Reads an "inspection" record.</summary>
        public void ReadRecord(string[] fields)
        {
            if (fields.Length >= 7 && fields[1] == "collection")
            {
                collections.Add(new[] { fields[2], fields[3], fields[4], fields[5], fields[6] });
            }
            else if (fields.Length >= 5 && fields[1] == "criterion")
            {
                criteria.Add(new[] { fields[2], fields[3], fields[4], string.Join(" ", fields, 5, fields.Length - 5) });
            }
            else
            {
                throw new FormatException("an inspection record is: inspection collection ID PROJECT OBJECT TYPE NETWORK, or inspection criterion ID COLLECTION GUID QUESTION");
            }
        }

        public void Write(TextWriter writer)
        {
            foreach (string[] collection in collections)
            {
                writer.WriteLine("inspection collection " + string.Join(" ", collection));
            }
            foreach (string[] criterion in criteria)
            {
                writer.WriteLine("inspection criterion " + string.Join(" ", criterion));
            }
        }
    }
}
