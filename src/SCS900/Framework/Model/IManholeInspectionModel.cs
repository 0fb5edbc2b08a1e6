using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// The measurement of a manhole: its centre, size and the bearing to its entrance.
    /// </summary>
    public interface IManholeInspectionModel : IPositionMapModel
    {
        NLLocation ManholeCenterMeasuredLoc { get; }

        double ManholeMeasuredRadius { get; }

        double? MeasuredBearingToEntrance { get; }

        double? MeasuredDistanceToEntrance { get; }
    }
}
