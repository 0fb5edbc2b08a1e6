using System;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// How a job point was stored: its record kind, sub type and precision.
    /// </summary>
    public struct JOB_POINT_RECORD_TYPE
    {
        public JOB_POINT_RECORD_TYPE(jobPointRecType recordType, jobPointSubType subType, jobPrecisionType precision)
            : this()
        {
            RecordType = recordType;
            SubType = subType;
            Precision = precision;
        }

        public jobPointRecType RecordType { get; private set; }

        public jobPointSubType SubType { get; private set; }

        public jobPrecisionType Precision { get; private set; }

        /// <summary>The three members, separated by '/', as the job file keeps them.</summary>
        public override string ToString()
        {
            return RecordType + "/" + SubType + "/" + Precision;
        }

        /// <summary>Reads the form ToString writes.</summary>
        public static JOB_POINT_RECORD_TYPE Parse(string text)
        {
            string[] parts = text.Split('/');
            if (parts.Length != 3)
            {
                throw new FormatException("a record type is RECORD/SUBTYPE/PRECISION: " + text);
            }
            return new JOB_POINT_RECORD_TYPE((jobPointRecType)Enum.Parse(typeof(jobPointRecType), parts[0]),
                (jobPointSubType)Enum.Parse(typeof(jobPointSubType), parts[1]),
                (jobPrecisionType)Enum.Parse(typeof(jobPrecisionType), parts[2]));
        }
    }
}
