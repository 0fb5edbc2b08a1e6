using System;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>A batch of job changes that a map redraws once, when it finishes.</summary>
    public interface IGCMapBatchedUpdateDrawing : IDisposable
    {
        void StartUpdateDrawing(object changed);

        void FinishUpdateDrawing();
    }
}
