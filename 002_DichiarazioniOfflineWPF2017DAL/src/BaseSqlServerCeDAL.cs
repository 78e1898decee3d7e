using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Dapper;

namespace DichiarazioniOfflineWPF2017.DAL
{
    /// <summary>
    /// Base dei DAL sul database SQL Server Compact: una sola connessione aperta per istanza (la
    /// lettura dell'identità deve usare la connessione dell'insert) e i testi dei comandi letti per
    /// nome dal file incorporato Comandi.xml. Se il file del database non esiste lo crea e vi esegue
    /// lo script Schema.sql.
    /// </summary>
    public abstract class BaseSqlServerCeDAL<T>
    {
        private static readonly Dictionary<string, string> comandi = XDocument.Parse(LeggiRisorsa("Comandi.xml")).Root
            .Elements("Comando").ToDictionary(c => (string)c.Attribute("Nome"), c => c.Value.Trim());

        private SqlCeConnection connection;

        /// <summary>
        /// Stringa di connessione "DichiarazioniOffline" del file di configurazione dell'applicazione.
        /// </summary>
        public string ConnectionString { get; set; } = ConfigurationManager.ConnectionStrings["DichiarazioniOffline"]?.ConnectionString;

        protected IDbConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
                    bool nuovo = !File.Exists((string)builder["Data Source"]);
                    if (nuovo) new SqlCeEngine(ConnectionString).CreateDatabase();
                    connection = new SqlCeConnection(ConnectionString);
                    connection.Open();
                    if (nuovo)
                    {
                        foreach (string istruzione in LeggiRisorsa("Schema.sql").Split(new[] { ";\n", ";\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (istruzione.Trim().Length > 0) connection.Execute(istruzione);
                        }
                    }
                }
                return connection;
            }
        }

        protected string GetCommand(string name)
        {
            return comandi[name];
        }

        protected int GetIdentity()
        {
            return Connection.Query<int>("SELECT @@IDENTITY").Single();
        }

        private static string LeggiRisorsa(string nome)
        {
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("DichiarazioniOfflineWPF2017.DAL." + nome)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
