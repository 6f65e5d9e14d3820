using System;

namespace logger
{
    /// <summary>
    /// Opération en cours d'un thread (pile de ULog.Do), terminée par Dispose
    /// </summary>
    public class LogProcess : IDisposable
    {
        internal ULog _Logs;
        internal bool _Disposed;

        public string Name;
        public object[] Args;
        public long StartTime;
        public string Step;
        public object StepArgs;

        public void Dispose()
        {
            if (!_Disposed)
            {
                _Disposed = true;
                _Logs?.EndDo(this);
            }
        }
    }
}
