/*
 * Reads one lookup table by name over the base class's connection, with Dapper mapping each row to
 * a BaseLookup.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Dapper;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.DAL
{
    /// <summary>
    /// Lettura delle tabelle di lookup (Id, Codice, Descrizione) per nome.
    /// </summary>
    public class LookupSqlDAL<T> : BaseSqlServerCeDAL<T>
    {
        /// <summary>
        /// The table name is spliced into the SQL text, and only these nine names reach it.
        /// </summary>
        private static readonly string[] lookups = { "Stati", "TipoInQualitaDi", "TipoSedi", "TipoPensione", "TipoModello", "TipoPresentatore", "TipoStatoCivile", "TipoCfPIva", "TipoDocumento" };

        public ObservableCollection<BaseLookup> BaseLookupGet(string lookupName)
        {
            // Any other name, including null, returns null instead of running a query.
            if (!lookups.Contains(lookupName)) return null;
            return new ObservableCollection<BaseLookup>(Connection.Query<BaseLookup>("SELECT [Id],[Codice],[Descrizione] FROM [" + lookupName + "] ORDER BY [Id]"));
        }
    }
}
