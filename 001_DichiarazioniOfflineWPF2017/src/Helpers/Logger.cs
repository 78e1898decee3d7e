using System;
using System.IO;
using System.Text;
using System.Windows;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    /// <summary>
    /// Application log over log4net: log.txt in the application folder. Errors are always
    /// written; trace lines only between StartTrace and StopTrace.
    /// </summary>
    public static class Logger
    {
        private static readonly ILog _Log;
        private static readonly Hierarchy _Repository;

        static Logger()
        {
            _Repository = (Hierarchy)LogManager.GetRepository(typeof(Logger).Assembly);
            Configura();
            _Log = LogManager.GetLogger(typeof(Logger).Assembly, "DichiarazioniOfflineWPF2017");
        }

        /// <summary>
        /// The file is opened only while a line is written (MinimalLock), so the Tools window can
        /// empty it and open it in another program while the application runs.
        /// </summary>
        private static void Configura()
        {
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level - %message%newline%exception");
            layout.ActivateOptions();

            FileAppender appender = new FileAppender();
            appender.File = Path.Combine(FileUtils.GetAppDir(), "log.txt");
            appender.AppendToFile = true;
            appender.Encoding = Encoding.UTF8;
            appender.LockingModel = new FileAppender.MinimalLock();
            appender.Layout = layout;
            appender.ActivateOptions();

            BasicConfigurator.Configure(_Repository, appender);
            _Repository.Root.Level = Level.Info;
        }

        public static void LogError(string msg, Exception ex)
        {
            _Log.Error(msg, ex);
        }

        /// <summary>
        /// With show true the message is also shown to the user, followed by the exception text.
        /// </summary>
        public static void LogError(string msg, Exception ex, bool show)
        {
            LogError(msg, ex);

            if (show)
            {
                try
                {
                    MostraErrore(msg, ex);
                }
                catch (Exception exMostra)
                {
                    _Log.Warn("Impossibile mostrare il messaggio di errore all'utente.", exMostra);
                }
            }
        }

        public static void LogTrace(string msg)
        {
            _Log.Debug(msg);
        }

        public static void StartTrace()
        {
            _Repository.Root.Level = Level.Debug;
            _Log.Info("Tracciatura applicazione attivata.");
        }

        public static void StopTrace()
        {
            _Log.Info("Tracciatura applicazione disattivata.");
            _Repository.Root.Level = Level.Info;
        }

        private static void MostraErrore(string msg, Exception ex)
        {
            string testo = ex == null ? msg : string.Format("{0}{1}{1}{2}", msg, Environment.NewLine, ex.Message);
            MessageBox.Show(testo, "ERRORE", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
