using System;
using System.Diagnostics;
using System.Reflection;
using DichiarazioniOfflineWPF2017.Utils;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Writes to the log the start and the end (with the elapsed milliseconds) of the method that
    /// creates it in a using block. It writes nothing unless the trace was on when it was created.
    /// </summary>
    public class TraceMonitor : IDisposable
    {
        private readonly string _NomeMetodo;
        private readonly Stopwatch _Cronometro;

        public TraceMonitor(MethodBase metodo)
        {
            if (!GlobalProperties.TraceInProgress || metodo == null)
                return;

            _NomeMetodo = string.Format("{0}.{1}", metodo.DeclaringType == null ? string.Empty : metodo.DeclaringType.Name, metodo.Name);
            _Cronometro = Stopwatch.StartNew();
            Logger.LogTrace(string.Format("Inizio {0}", _NomeMetodo));
        }

        public void Dispose()
        {
            if (_Cronometro == null || !_Cronometro.IsRunning)
                return;

            _Cronometro.Stop();
            Logger.LogTrace(string.Format("Fine {0} ({1} ms)", _NomeMetodo, _Cronometro.ElapsedMilliseconds));
        }
    }
}
