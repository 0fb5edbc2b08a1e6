using System.Drawing;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.UI
{
    /// <summary>The user's display settings, as the models read them.</summary>
    public interface IGCGUISettings
    {
        /// <summary>How directions are shown.</summary>
        DirectionsUnits AngleDirectionUnit { get; }

        /// <summary>The map icon of a job point of the record type and data group.</summary>
        Icon GetJobPointIcon(jobPointRecType recordType, jobDataGroup dataGroup);
    }
}
