/*
 * Process-wide static values shared across the application: the current Acquisitore, the
 * deployment URL, the Fornitore and a flag for whether tracing is running. Each one is a plain
 * field behind a property, with no locking and no validation. The two references stay null and the
 * flag stays false until some caller assigns them. Any later assignment replaces the value for
 * every reader.
 */
namespace DichiarazioniOfflineWPF2017.Utils
{
    public static class GlobalProperties
    {
        private static Model.Acquisitore _Acquisitore;
        public static Model.Acquisitore Acquisitore
        {
            get
            {
                return _Acquisitore;
            }
            set
            {
                _Acquisitore = value;
            }
        }

        private static string _DeploymentURL;
        public static string DeploymentURL
        {
            get
            {
                return _DeploymentURL;
            }
            set
            {
                _DeploymentURL = value;
            }
        }

        private static Model.AnagraficaFornitore _Fornitore;
        public static Model.AnagraficaFornitore Fornitore
        {
            get { return _Fornitore; }
            set { _Fornitore = value; }
        }

        private static bool _TraceInProgress;
        public static bool TraceInProgress
        {
            get
            {
                return _TraceInProgress;
            }
            set
            {
                _TraceInProgress = value;
            }
        }
    }
}
