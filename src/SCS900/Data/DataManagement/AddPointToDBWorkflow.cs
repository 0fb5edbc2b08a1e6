using System.IO;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// The attributes that storing a measured point adds.
    /// </summary>
    public static class AddPointToDBWorkflow
    {
        /// <summary>Keeps the receiver's raw position, the pole height and the geodetic position when known.</summary>
        public static void SaveRawData(IDeviceData rawPosition, IShapeAttributeMap attributes, double poleHeight, NLGeodeticLocation geodetic)
        {
            JOB_RAW_DATA raw = new JOB_RAW_DATA();
            raw.dE = rawPosition.Position.x;
            raw.dN = rawPosition.Position.y;
            raw.dElv = rawPosition.Position.z;
            raw.dPoleHeight = poleHeight;
            raw.dHorzPrecision = rawPosition.HorizontalPrecision;
            raw.dVertPrecision = rawPosition.VerticalPrecision;
            raw.dLatitude = geodetic != null ? geodetic.Latitude : NLConstants.NL_MISSING_DOUBLE;
            raw.dLongitude = geodetic != null ? geodetic.Longitude : NLConstants.NL_MISSING_DOUBLE;
            raw.dHeight = geodetic != null ? geodetic.Height : NLConstants.NL_MISSING_DOUBLE;
            attributes[PointAttributes.RawData] = raw;
        }

        public static void SaveDeviceDetails(IDeviceData rawPosition, IShapeAttributeMap attributes)
        {
            JOB_DEVICE_INFO device = new JOB_DEVICE_INFO();
            device.wzDeviceName = rawPosition.DeviceName;
            attributes[PointAttributes.DeviceInfo] = device;
        }

        /// <summary>The precision of a point measured with the device: fixed to 5 cm or better, else float; a point with no device is placed from the design.</summary>
        public static jobPrecisionType GetPrecisionType(IDeviceData rawPosition)
        {
            if (rawPosition == null)
            {
                return jobPrecisionType.vclprecOrded;
            }
            return rawPosition.HorizontalPrecision <= 0.05 ? jobPrecisionType.jobPrecisionFixed : jobPrecisionType.jobPrecisionFloat;
        }

        /// <summary>Keeps the work order a point was measured in: the job's name.</summary>
        public static void SaveWorkOrderAttributes(IShapeAttributeMap attributes)
        {
            attributes[PointAttributes.WorkOrder] = Path.GetFileNameWithoutExtension(SCS900ShapeObjectDB.Instance.FileName);
        }

        public static void SaveDesignInfo(IShapeAttributeMap attributes, FEATURE_TYPE featureType)
        {
            JOB_DESIGN_INFO design = new JOB_DESIGN_INFO();
            design.eFeatureType = featureType;
            attributes[PointAttributes.DesignInfo] = design;
        }
    }
}
