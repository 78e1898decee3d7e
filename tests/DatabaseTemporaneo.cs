/*
 * Gives each test instance its own database file path in a new temp folder. It hands the tests two
 * data access objects, one for declarations and one for lookups, both on the same connection
 * string. Dispose removes the folder.
 */
using System;
using System.IO;
using DichiarazioniOfflineWPF2017.DAL;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.Tests
{
    /// <summary>
    /// A new database file in the temp folder for each test class instance.
    /// </summary>
    public class DatabaseTemporaneo : IDisposable
    {
        public readonly string Cartella = Path.Combine(Path.GetTempPath(), "dich" + Guid.NewGuid().ToString("N"));

        public DatabaseTemporaneo()
        {
            Directory.CreateDirectory(Cartella);
            ConnectionString = "Data Source=" + Path.Combine(Cartella, "Dichiarazioni.sdf");
            Dal = new DichiarazioniSqlDAL<BaseModel> { ConnectionString = ConnectionString };
            Lookup = new LookupSqlDAL<BaseModel> { ConnectionString = ConnectionString };
        }

        public string ConnectionString { get; }
        public DichiarazioniSqlDAL<BaseModel> Dal { get; }
        public LookupSqlDAL<BaseModel> Lookup { get; }

        public virtual void Dispose()
        {
            // A delete that fails with an IOException is ignored, so cleanup cannot fail a test
            // that passed.
            try { Directory.Delete(Cartella, true); } catch (IOException) { }
        }
    }
}
