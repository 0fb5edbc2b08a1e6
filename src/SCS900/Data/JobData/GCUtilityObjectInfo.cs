using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// What every utility design object has: its identities (made from its name, so that they
    /// stay the same each time the job is opened), its kind and its inspection criteria.
    /// </summary>
    public class GCUtilityObjectInfo
    {
        private readonly List<IGCInspectionDesignCriterion> criteria = new List<IGCInspectionDesignCriterion>();

        public GCUtilityObjectInfo(string name, string objectType, string networkType)
        {
            ObjectType = objectType;
            ObjectGuid = NameGuid("object " + name);
            InspectionCollectionGuid = NameGuid("collection " + name);
            CollectionName = NLSmartString.FromFixedText(name + " inspection");
            NetworkType = networkType;
        }

        /// <summary>The utility design the object belongs to.</summary>
        public static readonly Guid ProjectGuid = NameGuid("utility design");

        public Guid ObjectGuid { get; private set; }

        public Guid InspectionCollectionGuid { get; private set; }

        public NLSmartString CollectionName { get; private set; }

        public string ObjectType { get; private set; }

        public string NetworkType { get; private set; }

        public IList<IGCInspectionDesignCriterion> Criteria
        {
            get { return criteria; }
        }

        /// <summary>A guid made from the text: the same text always gives the same guid.</summary>
        public static Guid NameGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
