using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A COGO computation: it takes picked points, lines and segments and reports a result.
    /// </summary>
    public interface ICogoModel : IMapModel
    {
        bool IsCancellableReportGeneration { get; }

        NLSmartString ProgressMsg { get; }

        void CancelReportGeneration();

        bool IsIntialState { get; }

        bool IsReadyToSave { get; }

        bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg);

        bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg);

        bool AddNewSegment(IGCSegment segment, out NLSmartString errorMsg);

        bool VerifyReportData(out NLSmartString errorMsg);

        void Reset();

        void Undo();

        NLSmartString GetLastReportErrorMsg();
    }
}
