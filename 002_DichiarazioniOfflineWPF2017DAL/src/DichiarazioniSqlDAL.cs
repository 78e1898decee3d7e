using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using DapperExtensions;
using Dapper;
using System.Collections.ObjectModel ;
using DichiarazioniOfflineWPF2017.Model;

namespace DichiarazioniOfflineWPF2017.DAL
{
    /// <summary>
    /// Every member relies on the base class for Connection, GetCommand (which supplies the command
    /// text for a key) and GetIdentity (whose value, read right after an insert, is used as the new
    /// row's id).
    /// </summary>
    public class DichiarazioniSqlDAL<T>:BaseSqlServerCeDAL<T>,IDichiarazioneDAL 
    {
      
        /// <summary>
        /// Reports whether the acquirer count query yields a single row with a positive value.
        /// </summary>
        public bool AcquisitoreExist()
        {
            try
            {
                // LINQ Single throws InvalidOperationException when the query returns no rows or
                // more than one, and the catch below turns that into false; so a true result needs
                // exactly one row whose integer is above zero.
                return Connection.Query<int>(GetCommand("cmdAcquisitoreExist")).Single() > 0;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// FirstOrDefault gives null when the query returns no row, so callers must handle a
        /// missing acquirer; any extra rows are ignored.
        /// </summary>
        public Acquisitore AcquisitoreGet()
        {
            return Connection.Query<Acquisitore>(
                 GetCommand("cmdAcquisitoreGet")).FirstOrDefault();
        }

        /// <summary>
        /// Replaces the stored acquirer with the given one and reports whether the insert affected
        /// any row.
        /// </summary>
        public bool AcquisitoreInsert(Acquisitore item)
        {
            try
            {
                // The delete command runs with no parameters before the insert, so whatever it
                // removes is gone even if the insert then fails; the two steps are not wrapped in
                // a transaction here.
                Connection.Execute(GetCommand("cmdAcquisitoreDelete"));
                // Only these four properties reach the insert command, bound by name as
                // @CodiceFiscale, @Nome, @Cognome and @DataNascita.
                object parms = new
                {
                    item.CodiceFiscale,
                    item.Nome,
                    item.Cognome,
                    item.DataNascita
                };
                // Execute returns the affected row count; one inserted row gives true, zero gives
                // false.
                return Connection.Execute(GetCommand("cmdAcquisitoreInsert"), parms) > 0;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

       

        /// <summary>
        /// Same pattern as AcquisitoreExist: true only when the count query returns exactly one row
        /// with a value above zero, false on no row or several rows.
        /// </summary>
        public bool AnagraficaFornitoreExist()
        {
            try
            {
                return Connection.Query<int>(GetCommand("cmdAnagrficaFornitoreExist")).Single() > 0;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the single supplier record with its address, province/municipality block and
        /// contact in one multi-mapped query; returns null when the query has no rows.
        /// </summary>
        public AnagraficaFornitore AnagraficaFornitoreGet()
        {
            AnagraficaFornitore item = new AnagraficaFornitore();
            try
            {
                // Dapper splits each result row at the columns named in splitOn: columns before
                // Via fill AnagraficaFornitore, Via up to Provincia fill Indirizzo, Provincia up
                // to Telefono fill StatoPVComune, and Telefono onward fill Contatto, so the
                // command's column order must match this layout.
                item=Connection.Query<AnagraficaFornitore,Indirizzo,
                                         StatoPVComune, Contatto, AnagraficaFornitore>(
                                             GetCommand("cmdAnagraficaFornitoreGet"),
                                             (anagraficaFornitore, indirizzo, statopvcomune,contatto) =>
                                             {
                                                 anagraficaFornitore.Indirizzo = indirizzo;
                                                 // The address must be assigned before its
                                                 // StatoPVComune is set, since this line writes
                                                 // through the Indirizzo just attached; if Dapper
                                                 // passes a null Indirizzo (all its columns null)
                                                 // this line throws.
                                                 anagraficaFornitore.Indirizzo.StatoPVComune = statopvcomune;
                                                 anagraficaFornitore.Contatto = contatto;
                                                 return anagraficaFornitore;
                                             }, splitOn: "Via, Provincia, Telefono")
                                             .FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw ex;
            }
         
            // The empty instance created above is overwritten by the query result, so a query with
            // no rows yields null here, not the empty object.
            return item;
            
        }



        /// <summary>
        /// Inserts a supplier by flattening its nested objects into one flat parameter set; returns
        /// true when a row was written.
        /// </summary>
        public bool AnagraficaFornitoreInsert(AnagraficaFornitore item)
        {
            try
            {
                // Item.Indirizzo, its StatoPVComune and item.Contatto are read directly, so all
                // three must be non-null or building the parameter object throws
                // NullReferenceException before any SQL runs.
                return Connection.Execute(GetCommand("cmdAnagraficaFornitoreInsert"), new
                    {
                        item.IdTipoFornitore,
                        item.IdTipoDomiciliazione,
                        item.IdTipoCFPIva,
                        item.CodFiscPIva,
                        item.UtentePeriferico,
                        item.Denominazione,
                        item.Cognome,
                        item.Nome,
                        item.Indirizzo.StatoPVComune.Provincia,
                        item.Indirizzo.StatoPVComune.Comune,
                        item.Indirizzo.Via,
                        item.Indirizzo.Cap,
                        item.Contatto.Telefono,
                        item.Contatto.Cellulare,
                        item.Contatto.Fax,
                        item.Contatto.Email,
                        item.Contatto.Pec,
                        item.Contatto.EmailConferma,
                        item.Contatto.PecConferma
                    }) > 0;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Updates the supplier row identified by item.Id with the same flattened fields as the
        /// insert; the same non-null requirements on Indirizzo, StatoPVComune and Contatto apply.
        /// </summary>
        public bool AnagraficaFornitoreUpdate(AnagraficaFornitore item)
        {
            try
            {
                // Id is the only extra parameter compared with the insert; the command is expected
                // to use it to pick the row, and zero affected rows yields false.
                return Connection.Execute(GetCommand("cmdAnagraficaFornitoreUpdate"), new
                {
                    item.Id,
                    item.IdTipoFornitore,
                    item.IdTipoDomiciliazione,
                    item.IdTipoCFPIva,
                    item.CodFiscPIva,
                    item.UtentePeriferico,
                    item.Denominazione,
                    item.Cognome,
                    item.Nome,
                    item.Indirizzo.StatoPVComune.Provincia,
                    item.Indirizzo.StatoPVComune.Comune,
                    item.Indirizzo.Via,
                    item.Indirizzo.Cap,
                    item.Contatto.Telefono,
                    item.Contatto.Cellulare,
                    item.Contatto.Fax,
                    item.Contatto.Email,
                    item.Contatto.Pec,
                    item.Contatto.EmailConferma,
                    item.Contatto.PecConferma

                })>0;
            }
           
            catch (InvalidOperationException)
            {
                return false;
            }
           

            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Returns the number of declarations from the count command; FirstOrDefault yields 0 if
        /// the command returns no row.
        /// </summary>
        public int CountDichiarazioni()
        {
            try
            {
               return Connection.Query<int>(GetCommand("cmdCountDichiarazioni")).FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }
         
        }

        /// <summary>
        /// Applies two data changes to lookup tables; each is guarded by a check so running it
        /// again on an upgraded database makes no further change.
        /// </summary>
        public void DbUpgrade()
        {
            try
            { 
                //start insert Stato Maldive
                var item = Connection.Query<Stati>("SELECT [Id],[Codice],[Descrizione] " +
                                                   "FROM [Stati]" +
                                                   " WHERE Codice = 'MV'").FirstOrDefault();
                // Adds the Maldives country row only when no row with code MV exists, so repeated
                // calls do not insert duplicates.
                if (item == null)
                    Connection.Execute("INSERT INTO [Stati] ([Codice],[Descrizione]) VALUES('MV','MALDIVE')");
                //end

                //start nuova qualifica Genitore Affidatario
                var qualif = Connection.Query<BaseLookup>("SELECT [Id],[Codice],[Descrizione] " +
                                                   "FROM [TipoInQualitaDi]" +
                                                   " WHERE Codice = 4 and Descrizione ='Genitore affidatario'").FirstOrDefault();
                // The renumbering runs only while no row pairs code 4 with the description
                // 'Genitore affidatario'; after the first successful run that row exists and this
                // block is skipped.
                if (qualif == null)
                {
                    // Each qualification is matched by description rather than code, so the four
                    // updates can run in any order without one overwriting another's target.
                    Connection.Execute("UPDATE [TipoInQualitaDi] SET [Codice] = 4 WHERE Descrizione = 'Genitore affidatario'");
                    Connection.Execute("UPDATE [TipoInQualitaDi] SET [Codice] = 5 WHERE Descrizione = 'Tutore'");
                    Connection.Execute("UPDATE [TipoInQualitaDi] SET [Codice] = 6 WHERE Descrizione = 'Amministratore di sostegno'");
                    Connection.Execute("UPDATE [TipoInQualitaDi] SET [Codice] = 7 WHERE Descrizione = 'Curatore'");
                }
                //end
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Searches declarations with optional filters; a null model id or year, or an empty or
        /// null fiscal code, drops that filter.
        /// </summary>
        public ObservableCollection<RicercaDichiarazioneResult> DichiarazioneRicerca(
                                                                 int? IdTipoModello,
                                                                 string CodiceFiscale,
                                                                 int? AnnoEmissione)
        {
            ObservableCollection<RicercaDichiarazioneResult> items;
            try
            {
                // The SQL is built by FormatCommandDichRicerca; a parameter object with
                // CodiceFiscale is passed unless the code equals the empty string, matching the
                // @CodiceFiscale placeholder the builder adds only for a non-empty code.
                items = new ObservableCollection<RicercaDichiarazioneResult>(Connection.Query<RicercaDichiarazioneResult>(FormatCommandDichRicerca(
                                                                                            IdTipoModello,
                                                                                            CodiceFiscale,
                                                                                            AnnoEmissione
                                                                                             ), CodiceFiscale != string.Empty ? new { CodiceFiscale } : null).ToList());


            }
            catch (Exception ex)
            {
                throw ex;
            }

            return items;
        }

        /// <summary>
        /// Returns the declarations belonging to one package as a collection of object, built from
        /// RicercaDichiarazioneResult rows.
        /// </summary>
        public ObservableCollection<object> DichiarazioniPackageGet(int IdPackage)
        {
            ObservableCollection<object> lItems;
            try
            {
                // The search command text gets a WHERE clause with the package id written into the
                // string; the anonymous object also supplies @IdPackage should the command text
                // reference it.
                ObservableCollection<RicercaDichiarazioneResult> items = new ObservableCollection<RicercaDichiarazioneResult>(
                                                     Connection.Query<RicercaDichiarazioneResult>
                                                                (
                                                                      
                                                                string.Format("{0} WHERE IdPackage = {1}", GetCommand("cmdDichiarazioniRicerca"), IdPackage),new {IdPackage }
                                                                ).ToList());
                 // The typed results are copied into an ObservableCollection<object>, which is the
                 // return type this method exposes.
                 lItems = new ObservableCollection<object>(items.ToList<RicercaDichiarazioneResult>());


            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lItems;
        }

        /// <summary>
        /// Reports whether the given string is already recorded, by testing whether the count
        /// command returns a value above zero; no row counts as false.
        /// </summary>
        public bool ExistingStringa(string stringa)
        {
            try
            {
                DynamicParameters param = new DynamicParameters(new
                {
                    Stringa = stringa
                });
                return Connection.Query<int>(GetCommand("cmdExistingStringa"), param).FirstOrDefault() > 0;
            }
            catch (Exception)
            {
                
                throw;
            }
            
        }

        /// <summary>
        /// Lists the declarations for one emission year that are not yet assigned to a package,
        /// using FormatCommandLoadDichToPack.
        /// </summary>
        public ObservableCollection<RicercaDichiarazioneResult> LoadDichToPack(int Anno)
        {
            ObservableCollection<RicercaDichiarazioneResult> items;
            try
            {
                items = new ObservableCollection<RicercaDichiarazioneResult>(Connection.Query<RicercaDichiarazioneResult>(FormatCommandLoadDichToPack(Anno)).ToList());

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return items;
        }

        /// <summary>
        /// Loads every row returned by the packages command; an empty result gives an empty
        /// collection, not null.
        /// </summary>
        public ObservableCollection<Package> PackagesGet()
        {
            ObservableCollection<Package> items = null;
            try
            {
                items  = new ObservableCollection<Package>(Connection.Query<Package>(GetCommand("cmdPackagesGet")).ToList());
                                                 
            }
            catch (Exception ex)
            {
                throw ex;
            }

           return items;
        }

        /// <summary>
        /// Unlocks a package and then its declarations, in that order, with the same package id.
        /// </summary>
        public bool UnlockPackage(int IdPackage)
        {
            try
            {
                DynamicParameters param = new DynamicParameters(new
                {
                    IdPackage
                });
                // A negative affected-row count stops here with false and the declarations are
                // left as they were; zero or more continues to the second command.
                if (Connection.Execute(GetCommand("cmdUnlockPackage"), param) < 0) return false;
                // The result of this second command is not checked, so the method returns true
                // whatever number of declarations it changes.
                Connection.Execute(GetCommand("cmdUnlockDichiarazioni"), new { IdPackage });
            }
            catch (Exception)
            {
                throw;
            }
   
            return true;
        }

        /// <summary>
        /// Records a new package and links its declarations to it; the returned bool comes from the
        /// linking step.
        /// </summary>
        public bool UpdateDichAfterPackage(Package package)
        {
            bool res = true;
            try
            {
                // PackageInsert returns -1 when the insert reports no affected row, and that -1 is
                // then passed on as the package id.
                int idPackage = PackageInsert(package);
                // The id from GetIdentity is what every declaration in the package is stamped
                // with.
                res = UpdateIdPackageDich(idPackage, package);
            }
            catch (Exception)
            {
                throw;
            }
            return res;
        }

        /// <summary>
        /// Sets the cancellation flag on one declaration; returns false only when Execute reports a
        /// negative count.
        /// </summary>
        public bool UpdateDichFlagAnnullamento(int IdDichiarazione, bool annullamento)
        {
            try
            {
                DynamicParameters param = new DynamicParameters(new
                 {
                     IdDichiarazione,
                     annullamento

                 });
                // The flag is bound as @annullamento and the id as @IdDichiarazione; zero affected
                // rows still yields true.
                if (Connection.Execute(GetCommand("cmdUpdateFlagAnnullamentoDich"), param) < 0) return false;
            }
            catch (Exception)
            {
                throw;
            }


            return true;
        }

        #region Private
        /// <summary>
        /// Builds the search SQL by appending a WHERE clause with up to three conditions joined by
        /// AND.
        /// </summary>
        private string FormatCommandDichRicerca(int? IdTipoModello, string CodiceFiscale, int? AnnoEmissione)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(GetCommand("cmdDichiarazioniRicerca"));

                // Trace with model 1, code "X" and year 2017: the result is the base text + "
                // WHERE IdTipoModello = 1 AND Titolare.CodiceFiscale = @CodiceFiscale AND
                // AnnoEmissione = '2017'"; with all filters absent the base text is returned
                // unchanged.
                if (IdTipoModello != null)
                {
                    sb.Append(string.Format(" WHERE IdTipoModello = {0}", IdTipoModello.Value));
                    // The AND is appended here, ahead of the fiscal-code condition, so the next
                    // block must not add WHERE when a model id was given.
                    if (!String.IsNullOrEmpty(CodiceFiscale)) sb.Append(" AND ");
                }

                if (!String.IsNullOrEmpty(CodiceFiscale))
                {
                    // WHERE opens the clause only when the model filter did not; the code itself
                    // is bound as a parameter, not written into the text.
                    if (IdTipoModello == null) sb.Append(" WHERE ");
                    sb.Append("Titolare.CodiceFiscale = @CodiceFiscale");
                }

                if (AnnoEmissione != null)
                {
                    // The year condition is the only one that must decide alone between WHERE and
                    // AND, because it is last; with only a year, e.g. 2016, the text ends in "
                    // WHERE AnnoEmissione = '2016'".
                    if (IdTipoModello == null && String.IsNullOrEmpty(CodiceFiscale)) sb.Append(" WHERE ");
                    else sb.Append(" AND ");
                    // The year is written as a quoted literal, so the comparison in the command
                    // relies on the database converting it.
                    sb.Append(string.Format("AnnoEmissione = '{0}'", AnnoEmissione.Value));
                }

                return sb.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        

        /// <summary>
        /// Builds the search text restricted to one year and to declarations without a package.
        /// </summary>
        private string FormatCommandLoadDichToPack(int Anno)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(GetCommand("cmdDichiarazioniRicerca"));
                 // For year 2017 this appends " WHERE IdPackage IS NULL AND AnnoEmissione = 2017",
                 // with the year unquoted unlike in FormatCommandDichRicerca.
                 sb.Append(string.Format(" WHERE IdPackage IS NULL AND AnnoEmissione = {0}", Anno));

                return sb.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
        #region BaseDichiarazione

        /// <summary>
        /// Loads an ACC_AS_PS declaration in full: the main row with pension details, acquirer and
        /// Stringa, then the shared base data, stays in Italy and abroad for both years, and
        /// hospital stays for both years.
        /// </summary>
        public ACC_AS_PS ACC_AS_PS_Get(int IdDichiarazione, int AnnoCorrente)
        {
            ACC_AS_PS ret = new ACC_AS_PS();
            try
            {
                // Columns before Categoria fill ACC_AS_PS, Categoria up to CodiceFiscale fill
                // EstremiPensione, CodiceFiscale up to StringaValue fill Acquisitore, and the rest
                // fill Stringa; the following calls read ret, so the query must return a row.
                ret = Connection.Query<ACC_AS_PS, EstremiPensione, Acquisitore, Stringa, ACC_AS_PS>(
                                            GetCommand("cmdACC_AS_PS_Get"),
                                            (dic, estr, acq, str) =>
                                            {
                                                dic.EstremiPensione = estr;
                                                dic.Acquisitore = acq;
                                                dic.Stringa = str;
                                                return dic;
                                            }, new { IdDichiarazione }, splitOn: "Categoria, CodiceFiscale, StringaValue").FirstOrDefault();

                // BaseDichiarazioneGet reads IdContatto, IdPresentatore, IdTitolare and
                // IdRappresentanteLegale from ret, so it must run after the main query has filled
                // those ids.
                BaseDichiarazioneGet(ret);
                // Passes the current year; SoggiornoItaACC_AS_PS_Get itself reads the previous
                // year as AnnoCorrente - 1, e.g. 2017 and 2016.
                SoggiornoItaACC_AS_PS_Get(ret, AnnoCorrente);
                // When no Italian stay was stored for a year, that year is marked as not in Italy
                // and given an empty address, so later code can bind to it without a null check.
                if (ret.SoggiorniAnnoCorrente.SoggiornoItalia == null)
                {
                    ret.SoggiorniAnnoCorrente.IsSoggiornoItalia = false;
                    ret.SoggiorniAnnoCorrente.SoggiornoItalia = new Indirizzo();
                }
                if (ret.SoggiorniAnnoPrecedente.SoggiornoItalia == null)
                {
                    ret.SoggiorniAnnoPrecedente.IsSoggiornoItalia = false;
                    ret.SoggiorniAnnoPrecedente.SoggiornoItalia = new Indirizzo();
                }
                // Foreign stays are loaded for both years after the Italian ones; the two sets are
                // stored in separate properties.
                SoggiorniEsteroACC_AS_PS_Get(ret, AnnoCorrente);
                // Prior-year stays use AnnoCorrente - 1 and current-year stays AnnoCorrente,
                // matching the years used by ACC_AS_PS_Insert, e.g. 2016 and 2017 for emission
                // year 2017.
                RicoveriAP_ACC_AS_PS_Get(ret, AnnoCorrente - 1);
                RicoveriAC_ACC_AS_PS_Get(ret, AnnoCorrente);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

        /// <summary>
        /// Saves an ACC_AS_PS declaration: base rows first, then stays, then hospital stays for AS
        /// types 2 and 4, and finally the model row; returns whether that last insert wrote a row.
        /// </summary>
        public bool ACC_AS_PS_Insert(ACC_AS_PS item)
        {
            int idDichiarazione = -1;
            try
            {
                // Every later insert in this method links to the id returned here, so the base row
                // must come first; -1 is returned if that insert wrote nothing.
                idDichiarazione = BaseDichiarazioneInsert(item);
                // Stays are saved for the emission year and the year before, e.g. 2017 and 2016.
                SoggiorniACC_AS_PSInsert(item, item.Stringa.AnnoEmissione, idDichiarazione);
                // Hospital-stay data is written only when IdTipoAS is 2 or 4; for any other value
                // the two ricovero properties are not read at all.
                if (item.Stringa.IdTipoAS == 2 || item.Stringa.IdTipoAS == 4)
                {
                    // The previous-year data goes under AnnoEmissione - 1 through the AP insert,
                    // the current year under AnnoEmissione through the AC insert.
                    RicoveriAP_ACC_AS_PS_Insert(item.DatiRicoveroAnnoPrecedente, item.Stringa.AnnoEmissione - 1, idDichiarazione);
                    RicoveriAC_ACC_AS_PS_Insert(item.DatiRicoveroAnnoInCorso, item.Stringa.AnnoEmissione, idDichiarazione);
                }

                // Parameter names are lower camel case (@iddichiarazione, @noResidenzaDich), so
                // the command text must use these names.
                DynamicParameters param = new DynamicParameters(
                                                 new
                                                 {
                                                     iddichiarazione = idDichiarazione,
                                                     noResidenzaDich = item.FlagNoDichResidDichiarante
                                                 });
                return Connection.Execute(GetCommand("cmdACC_AS_PS_Insert"), param) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Deletes a declaration by model type, removing model-specific rows first and the base
        /// rows last; returns true only when every checked step affected rows.
        /// </summary>
        public bool DeleteDichiarazione(BaseDichiarazione Dichiarazione)
        {
            try
            {
                bool result = false;
                // Stringa.IdTipoModello is cast to the model enum; a value matching no case leaves
                // result false, so the base rows are not deleted.
                switch ((ModelEnum.TIPOLOGIA_MODELLI)Dichiarazione.Stringa.IdTipoModello)
                {
                    case ModelEnum.TIPOLOGIA_MODELLI.ICRIC:
                        DeleteRicoveri(Dichiarazione);
                        // Within ICRIC, indemnity type 1 removes the accompaniment row and type 2
                        // the attendance rows; any other type keeps result false after the stays
                        // are already deleted.
                        if (Dichiarazione.Stringa.IdTipoIndennita == 1)
                            result = Connection.Execute(GetCommand("cmdICRIC_AccompagnamentoDelete"), new DynamicParameters(new
                                                        {
                                                            IdDichiarazione = Dichiarazione.Id
                                                        })) > 0;
                        else if (Dichiarazione.Stringa.IdTipoIndennita == 2)
                            result = DeleteICRIC_Frequenza(Dichiarazione);
                        // Hospital stays are removed before the indemnity check, so they are gone
                        // even when the indemnity type matches neither branch.
                        break;
                    case ModelEnum.TIPOLOGIA_MODELLI.ICLAV:
                        DeleteAttivitaLavorativaICLAV(Dichiarazione);
                        result = Connection.Execute(GetCommand("cmdICLAVDelete"), new DynamicParameters(new
                                                    {
                                                        IdDichiarazione = Dichiarazione.Id
                                                    })) > 0;
                        break;
                    // DeleteSoggiorni returns true unless it throws, so the model row below is
                    // always attempted for ACC_AS_PS.
                    case ModelEnum.TIPOLOGIA_MODELLI.ACC_AS_PS:
                        // The hospital-stay removal on the next lines is conditioned on the same
                        // AS types 2 and 4 as the insert.
                        result = DeleteSoggiorni(Dichiarazione.Id);
                        if (Dichiarazione.Stringa.IdTipoAS == 2 || Dichiarazione.Stringa.IdTipoAS == 4)
                        {
                            DeleteRicoveriAS(Dichiarazione);
                        }
                        // The ACC_AS_PS row is removed only after the stays, and its affected-row
                        // count decides whether the base rows are deleted.
                        if (result)
                            result = Connection.Execute(GetCommand("cmdACC_AS_PS_Delete"), new DynamicParameters(new
                                                        {
                                                            IdDichiarazione = Dichiarazione.Id
                                                        })) > 0;
                        break;
                }

                // The base rows are removed last because the model rows above hang off this
                // declaration.
                if (result)
                    result = DeleteBaseDichiarazione(Dichiarazione);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads an ICLAV declaration: the main row with pension details, acquirer and Stringa,
        /// then base data, then work activity for the given year and the one before.
        /// </summary>
        public ICLAV ICLAV_Get(int IdDichiarazione, int AnnoCorrente)
        {
            ICLAV ret = new ICLAV();
            try
            {
                // Same four-way split as the other declaration loads: Categoria starts
                // EstremiPensione, CodiceFiscale starts Acquisitore, StringaValue starts Stringa.
                ret = Connection.Query<ICLAV, EstremiPensione, Acquisitore, Stringa, ICLAV>(
                                            GetCommand("cmdICLAVGet"),
                                            (dic, estr, acq, str) =>
                                            {
                                                dic.EstremiPensione = estr;
                                                dic.Acquisitore = acq;
                                                dic.Stringa = str;
                                                return dic;
                                            }, new { IdDichiarazione }, splitOn: "Categoria, CodiceFiscale, StringaValue").FirstOrDefault();

                BaseDichiarazioneGet(ret);
                // AttivitaLavorativeGet loads year AnnoCorrente and year AnnoCorrente - 1 under
                // the same declaration id.
                AttivitaLavorativeGet(ret, AnnoCorrente);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

        /// <summary>
        /// Saves an ICLAV declaration: base rows, then prior-year and current-year work activity,
        /// then the ICLAV row; returns whether that last insert wrote a row.
        /// </summary>
        public bool ICLAVInsert(ICLAV item)
        {
            int idDichiarazione = -1;
            int idAttivitaPrec = -1;
            int idAttivitaCorr = -1;
            try
            {
                // The declaration id from this call keys both work-activity inserts and the final
                // row.
                idDichiarazione = BaseDichiarazioneInsert(item);
                // Prior-year activity is saved under AnnoEmissione - 1, e.g. 2016 for a 2017
                // declaration, through the AP variant that forces the current-year-only flags to
                // false.
                idAttivitaPrec = AttivitaLavorativaAPInsert(item.AttivitaLavPrecedente, idDichiarazione, item.Stringa.AnnoEmissione - 1);
                // Current-year activity uses AnnoEmissione with all seven flags from the model.
                idAttivitaCorr = AttivitaLavorativaACInsert(item.AttivitaLavCorrente, idDichiarazione, item.Stringa.AnnoEmissione);

                // IsConsegnatoCert is bound under its own name alongside @iddichiarazione and
                // @noResidenzaDich.
                DynamicParameters param = new DynamicParameters(
                                                 new
                                                 {
                                                     iddichiarazione = idDichiarazione,
                                                     noResidenzaDich = item.FlagNoDichResidDichiarante,
                                                     item.IsConsegnatoCert
                                                 });
                return Connection.Execute(GetCommand("cmdICLAVInsert"), param) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads an ICRIC accompaniment declaration with its base data and hospital stays for the
        /// given year and the year before.
        /// </summary>
        public ICRIC_Accompagnamento ICRIC_AccompagnamentoGet(int IdDichiarazione, int AnnoCorrente)
        {
            ICRIC_Accompagnamento ret = new ICRIC_Accompagnamento();
            try
            {
                ret = Connection.Query<ICRIC_Accompagnamento, EstremiPensione, Acquisitore, Stringa, ICRIC_Accompagnamento>(
                                            GetCommand("cmdICRIC_AccompagnamentoGet"),
                                            (dic, estr, acq, str) =>
                                            {
                                                dic.EstremiPensione = estr;
                                                dic.Acquisitore = acq;
                                                dic.Stringa = str;
                                                return dic;
                                            }, new { IdDichiarazione }, splitOn: "Categoria, CodiceFiscale, StringaValue").FirstOrDefault();

                BaseDichiarazioneGet(ret);
                // ICRIC_RicoveriGet replaces missing stays with empty Ricovero objects, so both
                // properties are set after this call.
                ICRIC_RicoveriGet(ret, IdDichiarazione, AnnoCorrente);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

        /// <summary>
        /// Saves an ICRIC accompaniment declaration; returns the result of the final model-row
        /// insert.
        /// </summary>
        public bool ICRIC_AccompagnamentoInsert(ICRIC_Accompagnamento item)
        {
            bool res = true;
            int idDichiarazione = -1;
            try
            {
                idDichiarazione = BaseDichiarazioneInsert(item);
                // When the certificate has been handed in, no hospital stays are saved at all,
                // neither for the year nor for the year before.
                if (!item.IsConsegnatoCert)
                {
                    int idRicoveroPrec = ICRIC_RicoveroInsert(item.RicoveroAnnoPrecedente, idDichiarazione, item.Stringa.AnnoEmissione - 1);
                    // Periods are saved only when InPassatoGratuito is set; they are linked to the
                    // ricovero id just returned.
                    if (item.RicoveroAnnoPrecedente.InPassatoGratuito)
                        ICRIC_PeriodiRicoveroInsert(item.RicoveroAnnoPrecedente.Periodi, idRicoveroPrec);
                    int idRicoveroCorr = ICRIC_RicoveroInsert(item.RicoveroAnnoCorrente, idDichiarazione, item.Stringa.AnnoEmissione);
                    if (item.RicoveroAnnoCorrente.InPassatoGratuito)
                        ICRIC_PeriodiRicoveroInsert(item.RicoveroAnnoCorrente.Periodi, idRicoveroCorr);
                }
                // The model row is written whatever happened with the stays, and its result
                // becomes the return value.
                res = ICRIC_DichInsert(item, idDichiarazione);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return res;
        }

        /// <summary>
        /// Loads an ICRIC attendance declaration: main row and base data, then the other parent
        /// when flagged, hospital stays, school or institute data and the custody decree when one
        /// is linked.
        /// </summary>
        public ICRIC_Frequenza ICRIC_FrequenzaGet(int IdDichiarazione, int AnnoCorrente)
        {
            ICRIC_Frequenza ret = new ICRIC_Frequenza();
            try
            {
                ret = Connection.Query<ICRIC_Frequenza, EstremiPensione, Acquisitore, Stringa, ICRIC_Frequenza>(
                                            GetCommand("cmdICRIC_FrequenzaGet"),
                                            (dic, estr, acq, str) =>
                                            {
                                                dic.EstremiPensione = estr;
                                                dic.Acquisitore = acq;
                                                dic.Stringa = str;
                                                return dic;
                                            }, new { IdDichiarazione }, splitOn: "Categoria, CodiceFiscale, StringaValue").FirstOrDefault();

                BaseDichiarazioneGet(ret);
                // The other parent, its address and document are read only when
                // FlagDatiAltroGenitore is set; otherwise AltroGenitoreRL keeps whatever the main
                // query produced.
                if (ret.FlagDatiAltroGenitore)
                {
                    ret.AltroGenitoreRL = Connection.Query<RappresentanteLegale, StatoPVComune, Contatto, RappresentanteLegale>(
                                            GetCommand("cmdAltroGenitoreGet"),
                                            (ag, stpvcmNascita, cont) =>
                                            {
                                                if (stpvcmNascita != null) ag.StatoPVComuneNascita = stpvcmNascita;
                                                if (cont != null) ag.Contatto = cont;
                                                return ag;
                                            }, new { IdAltroGenitore = ret.IdAltroGenitore }, splitOn: "CodiceStato, Telefono").FirstOrDefault();

                    // When the other parent shares the residence, no separate address is read;
                    // with a different residence it is loaded by the other parent's id, with the
                    // StatoPVComune attached only if both parts came back.
                    if (!ret.FlagStessaResidenza)
                    {
                        ret.AltroGenitoreRL.IndirizzoResidenza = Connection.Query<Indirizzo, StatoPVComune, Indirizzo>(
                                            GetCommand("cmdAltroGenIndirizzoGet"),
                                            (ind, statopvcomune) =>
                                            {
                                                if (statopvcomune != null && ind != null)
                                                    ind.StatoPVComune = statopvcomune;
                                                return ind;
                                            }, new { IdAltroGenitore = ret.IdAltroGenitore }, splitOn: "CodiceStato").FirstOrDefault();
                    }

                    // The other parent's document is looked up by the declaration id, not by the
                    // other parent's id; a missing row sets it to null.
                    ret.AltroGenitoreRL.DocumentoRiconoscimento = Connection.Query<Documento>(
                                                                            GetCommand("cmdDocRiconoscimentoAGGet"),
                                                                            new { IdDichiarazione = ret.Id }).FirstOrDefault();
                }

                // Hospital stays and attendance data are loaded whether or not the other parent
                // exists.
                ICRIC_RicoveriGet(ret, IdDichiarazione, AnnoCorrente);
                FrequenzaGet(ret, IdDichiarazione, AnnoCorrente);

                // The decree is read only when IdDecretoAffidamento has a value; columns from Dal
                // onward fill its Decorrenza period.
                if (ret.IdDecretoAffidamento != null)
                {
                    ret.DecretoAffidamento = Connection.Query<DecretoAffidamento, Periodo, DecretoAffidamento>(
                                            GetCommand("cmdDecretoAffidamentoGet"),
                                            (dec, per) =>
                                            {
                                                dec.Decorrenza = per;
                                                return dec;
                                            }, new { IdDecreto = ret.IdDecretoAffidamento.Value }, splitOn: "Dal").FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

        /// <summary>
        /// Saves an ICRIC attendance declaration and its related rows in dependency order, ending
        /// with the attendance row whose result is returned.
        /// </summary>
        public bool ICRIC_FrequenzaInsert(ICRIC_Frequenza item)
        {
            try
            {
                int idDichiarazione = -1;
                int idDocumentoRL = -1;
                int? idAltroGenitore = null;
                int? idIstituto = null;
                int? idDecreto = null;
                int idContattoAltroGen = -1;
                int? idDocumentoAltroGen = null;
                int idRicoveroPrec = -1;
                int idRicoveroCorr = -1;
                // Captured here because BaseDichiarazioneInsert passes the representative to
                // RapppresentanteLegaleInsert, which lowers values above 1 by one; a model value
                // of 3 becomes 2 on the object after that call.
                int idInQualitaDi = item.Anagrafica.RappresentanteLegale.IdInQualitaDi;

                // All later inserts use this declaration id, so this must run first.
                idDichiarazione = BaseDichiarazioneInsert(item);
                // An identity document for the representative is stored only when the
                // representative's fiscal-code type is the standard one.
                if (item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.CodiceFiscaleStandard)
                    idDocumentoRL = Documento_Gen_RL_Insert(item.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento, idDichiarazione);

                // The other parent's contact is inserted before the parent itself because
                // AltroGenitoreInsert needs the contact id.
                if (item.FlagDatiAltroGenitore)
                {
                    idContattoAltroGen = ContattoInsert(item.AltroGenitoreRL.Contatto);
                    idAltroGenitore = AltroGenitoreInsert(item.AltroGenitoreRL, idContattoAltroGen);
                    // The other parent's document is also gated on the representative's
                    // fiscal-code type, not on the other parent's own IdTipoCfPIva.
                    if (item.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.CodiceFiscaleStandard)
                        idDocumentoAltroGen = Documento_AltroGen_Insert(item.AltroGenitoreRL.DocumentoRiconoscimento, idDichiarazione);
                }

                // Unlike the accompaniment insert, both yearly stays are always saved here, with
                // periods only when InPassatoGratuito is set.
                idRicoveroPrec = ICRIC_RicoveroInsert(item.RicoveroAnnoPrecedente, idDichiarazione, item.Stringa.AnnoEmissione - 1);
                if (item.RicoveroAnnoPrecedente.InPassatoGratuito)
                    ICRIC_PeriodiRicoveroInsert(item.RicoveroAnnoPrecedente.Periodi, idRicoveroPrec);
                idRicoveroCorr = ICRIC_RicoveroInsert(item.RicoveroAnnoCorrente, idDichiarazione, item.Stringa.AnnoEmissione);
                if (item.RicoveroAnnoCorrente.InPassatoGratuito)
                    ICRIC_PeriodiRicoveroInsert(item.RicoveroAnnoCorrente.Periodi, idRicoveroCorr);

                // A new institute row is written only for ModelloOriginario; otherwise IdIstituto
                // stays null in the final row.
                if (item.IdTipoCambioIstituto == (int)TipoCambioIstituto.ModelloOriginario)
                    idIstituto = IstitutoInsert(item.Istituto);

                // A custody decree is stored only for IdInQualitaDi above 2. This is the model
                // value, read before the base insert shifts it.
                if (idInQualitaDi > 2)
                {
                    DynamicParameters paramDecreto = new DynamicParameters(
                                                     new
                                                     {
                                                         item.DecretoAffidamento.Luogo,
                                                         item.DecretoAffidamento.Sezione,
                                                         item.DecretoAffidamento.Numero,
                                                         item.DecretoAffidamento.DataDecreto,
                                                         item.DecretoAffidamento.Decorrenza.Dal,
                                                         item.DecretoAffidamento.Decorrenza.Al
                                                     });
                    if (Connection.Execute(GetCommand("cmdDecretoAffidamentoInsert"), paramDecreto) > 0)
                        idDecreto = GetIdentity();
                }

                // The nullable ids stay null when their step was skipped, so the attendance row
                // gets NULL links for the missing other parent, institute or decree; two dates
                // pass through GetDate so unset dates become NULL.
                DynamicParameters param = new DynamicParameters(
                                                 new
                                                 {
                                                     iddichiarazione = idDichiarazione,
                                                     item.FlagDatiAltroGenitore,
                                                     item.FlagStessaResidenza,
                                                     item.FlagComunicazioniAltroGen,
                                                     IdAltroGenitore = idAltroGenitore,
                                                     item.FlagEtaCompresa5_6_15_16,
                                                     item.FlagFreqScuolaObbligo,
                                                     DataInterruzioneScuolaObbl = GetDate(item.DataInterruzioneScuolaObbl),
                                                     item.FlagFreqScuoleNoObbligo,
                                                     item.DataInizioFreqScuoleNoObbligo,
                                                     item.IdTipoCambioIstituto,
                                                     IdIstituto = idIstituto,
                                                     item.FlagFreqCorsiFormaz,
                                                     DataInizioFreqCorsiFormaz = GetDate(item.DataInizioFreqCorsiFormaz),
                                                     IdDecretoAffidamento = idDecreto
                                                 });
                return Connection.Execute(GetCommand("cmdICRIC_FrequenzaInsert"), param) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fills the shared parts of any declaration from the ids already on it: supplier, contact,
        /// presenter, holder and, when present, the legal representative with its residence and
        /// document.
        /// </summary>
        private void BaseDichiarazioneGet(BaseDichiarazione dichiarazione)
        {
            try
            {
                // The supplier is loaded with a three-way split (Via starts Indirizzo, Telefono
                // starts Contatto), so no StatoPVComune is mapped here, unlike
                // AnagraficaFornitoreGet; it takes no parameters.
                dichiarazione.AnagraficaFornitore = Connection.Query<AnagraficaFornitore, Indirizzo, Contatto, AnagraficaFornitore>(
                                            GetCommand("cmdAnagraficaFornitoreGet"),
                                            (forn, ind, cont) =>
                                            {
                                                if (ind != null) forn.Indirizzo = ind;
                                                if (cont != null) forn.Contatto = cont;
                                                return forn;
                                            }, splitOn: "Via, Telefono").FirstOrDefault();

                // The contact is looked up by IdContatto; a missing row leaves Contatto null,
                // which DeleteBaseDichiarazione later checks for.
                dichiarazione.Contatto = Connection.Query<Contatto>(GetCommand("cmdContattoGet"), new
                {
                    dichiarazione.IdContatto
                }).FirstOrDefault();

                // Columns from CodiceStato fill StatoPVComune and from Via fill Indirizzo; the
                // address is attached to the presenter only when its columns were not all null.
                dichiarazione.Presentatore = Connection.Query<Presentatore, StatoPVComune, Indirizzo, Presentatore>(
                                            GetCommand("cmdPresentatoreGet"),
                                            (pres, stpvcm, ind) =>
                                            {
                                                if (stpvcm != null && ind != null) ind.StatoPVComune = stpvcm;
                                                if (ind != null) pres.IndirizzoResidenza = ind;
                                                return pres;
                                            }, new { dichiarazione.IdPresentatore }, splitOn: "CodiceStato, Via").FirstOrDefault();

                // Same split for the holder; the residence replaces Titolare.Residenza only when
                // present, and the StatoPVComune is then written into that residence.
                dichiarazione.Anagrafica.Titolare = Connection.Query<Titolare, StatoPVComune, Indirizzo, Titolare>(
                                            GetCommand("cmdTitolareGet"), (tit, stpvcm, ind) =>
                                            {
                                                if (ind != null) tit.Residenza = ind;
                                                if (stpvcm != null) tit.Residenza.StatoPVComune = stpvcm;
                                                return tit;
                                            }, new { dichiarazione.IdTitolare}, splitOn: "CodiceStato, Via").FirstOrDefault();
                // The representative block runs only when the declaration stores an
                // IdRappresentanteLegale.
                if (dichiarazione.IdRappresentanteLegale != null)
                {
                    dichiarazione.Anagrafica.RappresentanteLegale = Connection.Query<RappresentanteLegale, StatoPVComune, RappresentanteLegale>(
                                             GetCommand("cmdRappresentanteLegaleGet"), (rap, stpvcm) =>
                                             {
                                                 rap.StatoPVComuneNascita = stpvcm;
                                                 return rap;
                                             }, new { dichiarazione.IdRappresentanteLegale }, splitOn: "CodiceStato").FirstOrDefault();
                    // The residence is read only when the representative's FlagPresDatiResidenza
                    // is set, which matches what was recorded at insert time.
                    if (dichiarazione.Anagrafica.RappresentanteLegale != null && dichiarazione.Anagrafica.RappresentanteLegale.FlagPresDatiResidenza)
                    {
                        dichiarazione.Anagrafica.RappresentanteLegale.IndirizzoResidenza = Connection.Query<Indirizzo, StatoPVComune, Indirizzo>(
                                             GetCommand("cmdResidenzaRLGet"), (ind, stpvcm) =>
                                             {
                                                 ind.StatoPVComune = stpvcm;
                                                 return ind;
                                             }, new { dichiarazione.IdRappresentanteLegale }, splitOn: "CodiceStato").FirstOrDefault();
                    }
                    // Values above 1 are raised by one on load, mirroring
                    // RapppresentanteLegaleInsert lowering them; a stored 2 reads back as 3, while
                    // a stored 1 stays 1.
                    if (dichiarazione.Anagrafica.RappresentanteLegale != null && dichiarazione.Anagrafica.RappresentanteLegale.IdInQualitaDi > 1)
                        dichiarazione.Anagrafica.RappresentanteLegale.IdInQualitaDi += 1;

                }

                // The document is read by declaration id and only for a representative with the
                // standard fiscal-code type, the same condition as the insert.
                if (dichiarazione.Anagrafica.RappresentanteLegale != null && dichiarazione.Anagrafica.RappresentanteLegale.IdTipoCfPIva == (int)TipoCF.CodiceFiscaleStandard)
                {
                    dichiarazione.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento = Connection.Query<Documento>(
                                                                                                    GetCommand("cmdDocRiconoscimentoRLGet"),
                                                                                                    new { IdDichiarazione = dichiarazione.Id },
                                                                                                    buffered: true).FirstOrDefault();
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        

        /// <summary>
        /// Clears the lock on one declaration; true when the command affected at least one row.
        /// </summary>
        public bool SbloccaDichiarazione(int IdDichiarazione)
        {
            try
            {
                DynamicParameters param = new DynamicParameters(new { IdDichiarazione });
                return Connection.Execute(GetCommand("cmdSbloccaDichiarazione"), param) > 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Inserts the other parent of an attendance declaration with its birth and residence
        /// details and returns the new id, or -1 if no row was written.
        /// </summary>
        private int AltroGenitoreInsert(RappresentanteLegale item, int IdContatto)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       item.IdTipoCfPIva,
                                                       item.CodiceFiscale,
                                                       item.PartitaIva,
                                                       item.Nome,
                                                       item.Cognome,
                                                       DataNascita = GetDate(item.DataNascita),
                                                       CodiceStatoNascita = item.StatoPVComuneNascita.CodiceStato,
                                                       ProvinciaNascita = item.StatoPVComuneNascita.Provincia,
                                                       ComuneNascita = item.StatoPVComuneNascita.Comune,
                                                       CittaEsteroNascita = item.StatoPVComuneNascita.CittaEstero,
                                                       item.IndirizzoResidenza.StatoPVComune.CodiceStato,
                                                       item.IndirizzoResidenza.StatoPVComune.Provincia,
                                                       item.IndirizzoResidenza.StatoPVComune.Comune,
                                                       item.IndirizzoResidenza.StatoPVComune.CittaEstero,
                                                       item.IndirizzoResidenza.Via,
                                                       item.IndirizzoResidenza.Cap,
                                                       IdContatto
                                                   });
                // The identity is read only after a successful insert, so -1 remains when Execute
                // reports zero rows.
                if (Connection.Execute(GetCommand("cmdAltroGenitoreInsert"), param) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Inserts the current-year work-activity row and then one period row for each listed
        /// period whose activity flag is set; returns the activity id.
        /// </summary>
        private int AttivitaLavorativaACInsert(AttivitaLavorativaAnnoCorrente item, int iddichiarazione, int anno)
        {
            int result = -1;
            try
            {
                // All seven flags are written as given, so the stored row reflects the model even
                // when no periods are saved.
                DynamicParameters param = new DynamicParameters(
                                                    new
                                                    {
                                                        iddichiarazione,
                                                        anno,
                                                        item.FlagLegge68,
                                                        item.FlagHaPrestatoAutonoma,
                                                        item.FlagHaPrestatoDipendente,
                                                        item.FlagPrestaAutonoma,
                                                        item.FlagPrestaDipendente,
                                                        item.FlagNoAttivita,
                                                        item.FlagOccupato
                                                    });
                // If the parent insert writes nothing, result stays -1 and the period rows below
                // are still linked to -1.
                if (Connection.Execute(GetCommand("cmdAttivitaLavorativaInsert"), param) > 0)
                    result = this.GetIdentity();

                // Each period carries its own type; the switch below decides from the matching
                // flag whether it is saved.
                foreach (PeriodoAttivitaLavorativaCorrente per in item.PeriodiAttivitaLavorativa)
                {
                    var paramPer = new DynamicParameters(
                                                     new
                                                     {
                                                         idAttivitaLavorativa = result,
                                                         tipoAttivita = (int)per.TipoAttivita,
                                                         per.Importo,
                                                         per.Dal,
                                                         per.Al
                                                     });
                    bool exeComm = false;
                    // Example: a period of type ATTIVITA_LAV_DIPENDENTE is written only if
                    // FlagHaPrestatoDipendente is true; a type with no case leaves exeComm false.
                    switch (per.TipoAttivita)
                    {
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_AUTONOMA:
                            exeComm = item.FlagHaPrestatoAutonoma;
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_DIPENDENTE:
                            exeComm = item.FlagHaPrestatoDipendente;
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_LEGGE68:
                            exeComm = item.FlagLegge68;
                            break;
                        // A "no activity" period is never saved, whatever the flags say.
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVITA_LAV_NO_ATTIVITA:
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVTA_LAV_PRESTA_ATTIVITA_LAV_AUTONOMA:
                            exeComm = item.FlagPrestaAutonoma;
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVTA_LAV_PRESTA_ATTIVITA_LAV_DIPENDENTE:
                            exeComm = item.FlagPrestaDipendente;
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_CORRENTE.ATTIVTA_LAV_PRESTA_OCCUPATO:
                            exeComm = item.FlagOccupato;
                            break;
                    }
                    // Periods whose flag is off are skipped silently, so the model can keep stale
                    // entries without them reaching the database.
                    if (exeComm)
                        Connection.Execute(GetCommand("cmdPeriodoAttivitaLavorativaInsert"), paramPer);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;

        }

        /// <summary>
        /// Prior-year counterpart of AttivitaLavorativaACInsert: same command, but the three
        /// current-year-only flags are sent as false.
        /// </summary>
        private int AttivitaLavorativaAPInsert(AttivitaLavorativaAnnoPrecedente item, int iddichiarazione, int anno)
        {
            int result = -1;
            try
            {
                // FlagPrestaAutonoma, FlagPrestaDipendente and FlagOccupato are fixed to false
                // because the prior-year model carries only the "has performed" flags.
                DynamicParameters param = new DynamicParameters(
                                                    new
                                                    {
                                                        iddichiarazione,
                                                        anno,
                                                        item.FlagLegge68,
                                                        item.FlagHaPrestatoAutonoma,
                                                        item.FlagHaPrestatoDipendente,
                               FlagPrestaAutonoma = false,
                               FlagPrestaDipendente = false,
                               item.FlagNoAttivita,
                               FlagOccupato = false
                                                    });
                if (Connection.Execute(GetCommand("cmdAttivitaLavorativaInsert"), param) > 0)
                    result = this.GetIdentity();

                foreach (PeriodoAttivitaLavorativaPrecedente per in item.PeriodiAttivitaLavorativa)
                {
                    var paramPer = new DynamicParameters(
                                                     new
                                                     {
                                                         idAttivitaLavorativa = result,
                                                         tipoAttivita = (int)per.TipoAttivita,
                                                         per.Importo,
                                                         per.Dal,
                                                         per.Al
                                                     });
                    bool exeComm = false;
                    // Only four period types exist for the prior year; the no-activity case, like
                    // any unmatched type, saves nothing.
                    switch (per.TipoAttivita)
                    {
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_AUTONOMA:
                            exeComm = item.FlagHaPrestatoAutonoma;
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_DIPENDENTE:
                            exeComm = item.FlagHaPrestatoDipendente;
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_LEGGE68:
                            exeComm = item.FlagLegge68;
                            break;
                        case ModelEnum.TIPOLOGIA_ATTIVITALAVORATIVA_PREC.ATTIVITA_LAV_NO_ATTIVITA:
                            break;
                    }
                    if (exeComm)
                        Connection.Execute(GetCommand("cmdPeriodoAttivitaLavorativaInsert"), paramPer);

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;

        }

        /// <summary>
        /// Loads the current-year and prior-year activity rows for an ICLAV declaration and
        /// attaches each one's periods.
        /// </summary>
        private void AttivitaLavorativeGet(ICLAV ret,int AnnoCorrente)
        {
            try
            {
                // The same command serves both years; only the @AnnoCorrente value differs,
                // AnnoCorrente here and AnnoCorrente - 1 below.
                ret.AttivitaLavCorrente = Connection.Query<AttivitaLavorativaAnnoCorrente>(GetCommand("cmdAttivitaLavorativeGet"),
                                new
                                {
                                    idDichiarazione = ret.Id,
                                    AnnoCorrente
                                }, buffered: true).FirstOrDefault();

                if (ret.AttivitaLavCorrente != null)
                {
                    var periodiAttivitaLavCorr = Connection.Query<PeriodoAttivitaLavorativaCorrente>(GetCommand("cmdPeriodiAttivitaLavorativaGet"),
                                             new
                                             {
                                                 idAttivitaLavorativa = ret.AttivitaLavCorrente.Id
                                             }).ToList();

                    if (periodiAttivitaLavCorr != null)
                        ret.AttivitaLavCorrente.PeriodiAttivitaLavorativa = new ObservableCollection<PeriodoAttivitaLavorativaCorrente>(
                                                            periodiAttivitaLavCorr.ToList());


                }

                // A missing prior-year row leaves AttivitaLavPrecedente null, unlike the stays
                // loaders, which substitute empty objects.
                ret.AttivitaLavPrecedente = Connection.Query<AttivitaLavorativaAnnoPrecedente>(GetCommand("cmdAttivitaLavorativeGet"),
                                new
                                {
                                    idDichiarazione = ret.Id,
                                    AnnoCorrente = AnnoCorrente - 1
                                }, buffered: true).FirstOrDefault();

                if (ret.AttivitaLavPrecedente != null)
                {
                    var periodiAttivitaLavPrec = Connection.Query<PeriodoAttivitaLavorativaPrecedente>(GetCommand("cmdPeriodiAttivitaLavorativaGet"),
                                                 new
                                                 {
                                                     idAttivitaLavorativa = ret.AttivitaLavPrecedente.Id
                                                 }).ToList();

                    if (periodiAttivitaLavPrec != null)
                        ret.AttivitaLavPrecedente.PeriodiAttivitaLavorativa = new ObservableCollection<PeriodoAttivitaLavorativaPrecedente>(
                                                                                              periodiAttivitaLavPrec.ToList());


                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Inserts the rows shared by every declaration and returns the new declaration id, or -1
        /// if the final insert wrote no row; the model's addresses and IdInQualitaDi may be changed
        /// on the way.
        /// </summary>
        private int BaseDichiarazioneInsert(BaseDichiarazione item)
        {
            int result = -1;
            try
            {
                int? IdRapLegale = null;
                int IdTitolare;
                int IdPresentatore;
                int? IdContatto;

                // Without a legal representative or entitled person, the representative's
                // residence is cleared; otherwise the holder's residence is cleared, so only one
                // of the two addresses is kept.
                if (!item.FlagPresRappLeg && !item.FlagLegittimato)
                    item.Anagrafica.RappresentanteLegale.IndirizzoResidenza = new Indirizzo();
                else
                    item.Anagrafica.Titolare.Residenza = new Indirizzo();
                // The representative row is inserted only when one of the two flags is set;
                // otherwise IdRappresentanteLegale stays null.
                if (item.FlagPresRappLeg || item.FlagLegittimato)
                    IdRapLegale = RapppresentanteLegaleInsert(item.Anagrafica.RappresentanteLegale);
                // When the declarant's residence is not to be recorded, the holder's residence is
                // cleared again regardless of the branch above.
                if (item.FlagNoDichResidDichiarante)
                    item.Anagrafica.Titolare.Residenza = new Indirizzo();
                // Holder, presenter and contact are inserted before the declaration because their
                // ids are columns of it.
                IdTitolare = TitolareInsert(item.Anagrafica.Titolare);
                IdPresentatore = PresentatoreInsert(item.Presentatore);
                IdContatto = ContattoInsert(item.Contatto);


                // Acquirer fields fall back to empty strings and a null birth date when no
                // acquirer is attached; DataTrasmissione goes through GetDate while
                // DataPresentazione and DataDecesso are passed as they are.
                object parms = new
                {
                    item.Stringa.StringaValue,
                    item.Stringa.AnnoEmissione,
                    item.Stringa.IdTipoPensione,
                    item.Stringa.IdTipoModello,
                    item.Stringa.IdTipoIndennita,
                    item.Stringa.IdTipoAS,
                    item.Progressivo,
                    item.DataPresentazione,
                    DataTrasmissione = GetDate(item.DataTrasmissione),
                    item.EstremiPensione.Categoria,
                    item.EstremiPensione.Certificato,
                    item.EstremiPensione.IdSede,
                    item.FlagPresRappLeg,
                    IdTitolare,
                    IdPresentatore,
                    IdRappresentanteLegale = IdRapLegale,
                    CodiceFiscale = item.Acquisitore != null ? item.Acquisitore.CodiceFiscale : string.Empty,
                    Nome = item.Acquisitore != null ? item.Acquisitore.Nome : string.Empty,
                    Cognome = item.Acquisitore != null ? item.Acquisitore.Cognome : string.Empty,
                    DataNascita = item.Acquisitore != null ? item.Acquisitore.DataNascita : (DateTime?)null,
                    IdContatto,
                    item.FlagLegittimato,
                    item.IdTipoSoggLegittimato,
                    DataDecesso = item.DataDecesso,
                    item.DescrizioneLegittimato
                };
                // The declaration id is read with GetIdentity right after this insert, so no other
                // insert may run between them.
                if (Connection.Execute(GetCommand("cmdBaseDichiarazioneInsert"),
                                 parms) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Inserts a contact with telephone, mobile, fax, email and certified email and returns its
        /// id, or -1 if no row was written.
        /// </summary>
        private int ContattoInsert(Contatto item)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       item.Telefono,
                                                       item.Cellulare,
                                                       item.Fax,
                                                       item.Email,
                                                       item.Pec
                                                   });
                if (Connection.Execute(GetCommand("cmdContattoInsert"), param) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes the work-activity periods for both years and then the activity rows of an ICLAV
        /// declaration.
        /// </summary>
        private void DeleteAttivitaLavorativaICLAV(BaseDichiarazione Dichiarazione)
        {
            try
            {
                // The cast throws InvalidCastException for any other type; DeleteDichiarazione
                // reaches this only for the ICLAV model.
                var dic = (ICLAV)Dichiarazione;
                Connection.Execute(GetCommand("cmdPeriodiAttivitaLavorativaDelete"), new
                               {
                                   idAttivitaLavorativa = dic.AttivitaLavCorrente.Id
                               });
                Connection.Execute(GetCommand("cmdPeriodiAttivitaLavorativaDelete"), new
                               {
                                   idAttivitaLavorativa = dic.AttivitaLavPrecedente.Id
                               });

                // Activity rows are removed by declaration id after their periods, so both years
                // go in one command.
                Connection.Execute(GetCommand("cmdAttivitaLavorativaDelete"), new
                                {
                                    idDichiarazione = dic.Id
                                });

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Deletes the base declaration row and then the holder, presenter, representative
        /// document, representative and contact; the return value tracks only the first three
        /// steps.
        /// </summary>
        private bool DeleteBaseDichiarazione(BaseDichiarazione Dichiarazione)
        {
            bool result;
            try
            {
                // If no declaration row is deleted, result is false and none of the related
                // records below are touched.
                result = Connection.Execute(GetCommand("cmdDichiarazioneDelete"), new
                                         {
                                             Dichiarazione.Id
                                         }) > 0;

                // DapperExtensions deletes the holder by its key; its bool result gates the
                // presenter step.
                if (result)
                    result = Connection.Delete<Titolare>(Dichiarazione.Anagrafica.Titolare);

                // A null presenter is skipped and leaves result unchanged.
                if (result && Dichiarazione.Presentatore != null)
                    result = Connection.Delete<Presentatore>(Dichiarazione.Presentatore);

                // The document is removed before the representative; neither step changes result.
                if (result && Dichiarazione.Anagrafica.RappresentanteLegale != null
                    && Dichiarazione.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento != null)
                    Connection.Execute(GetCommand("cmdDocumentoRiconoscimentoDelete"), new
                                      {
                                          Dichiarazione.Anagrafica.RappresentanteLegale.DocumentoRiconoscimento.Id
                                      });
                if (result && Dichiarazione.Anagrafica.RappresentanteLegale != null)
                    Connection.Delete<RappresentanteLegale>(Dichiarazione.Anagrafica.RappresentanteLegale);

                // The contact is removed last and its outcome is not checked.
                if (result && Dichiarazione.Contatto != null)
                    Connection.Execute(GetCommand("cmdContattoDelete"), new
                                     {
                                         Dichiarazione.Contatto.Id
                                     });



            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Removes the attendance row and its related other-parent, institute and decree records;
        /// the return value reflects only the attendance row.
        /// </summary>
        private bool DeleteICRIC_Frequenza(BaseDichiarazione Dichiarazione)
        {
            bool result;
            try
            {
                var dic = (ICRIC_Frequenza)Dichiarazione;
                // The cast requires an ICRIC_Frequenza, which DeleteDichiarazione guarantees by
                // checking indemnity type 2.
                result = Connection.Execute(GetCommand("cmdICRIC_FrequenzaDelete"), new
                                           {
                                               dic.Id
                                           }) > 0;

                if (dic.AltroGenitoreRL != null)
                {
                    // The other parent's own Id is bound under the name @IdDichiarazione, so the
                    // command text must use that name; its document and contact follow, each only
                    // when present.
                    Connection.Execute(GetCommand("cmdAltroGenitoreRLDelete"), new
                                       {
                                           IdDichiarazione = dic.AltroGenitoreRL.Id
                                       });
                    if (dic.AltroGenitoreRL.DocumentoRiconoscimento != null)
                    {
                        Connection.Execute(GetCommand("cmdAltroGenitoreDocRicDelete"), new
                                           {
                                               IdDichiarazione = dic.AltroGenitoreRL.DocumentoRiconoscimento.Id
                                           });
                    }
                    if (dic.AltroGenitoreRL.Contatto != null)
                    {
                        Connection.Execute(GetCommand("cmdContattoDelete"), new
                                          {
                                              Id = dic.AltroGenitoreRL.Contatto.Id
                                          });
                    }
                }

                // The institute and its contact are removed only when loaded; the institute's Id
                // is likewise bound as @IdDichiarazione.
                if (dic.Istituto != null)
                {
                    Connection.Execute(GetCommand("cmdIstitutoDelete"), new
                                       {
                                           IdDichiarazione = dic.Istituto.Id
                                       });
                    if (dic.Istituto.Contatto != null)
                    {
                        Connection.Execute(GetCommand("cmdContattoDelete"), new
                                          {
                                              Id = dic.Istituto.Contatto.Id
                                          });
                    }
                }

                // The decree is removed by its id when one was linked.
                if (dic.IdDecretoAffidamento != null)
                {
                    Connection.Execute(GetCommand("cmdDecretoAffidamentoDelete"), new
                                  {
                                      IdDecreto = dic.IdDecretoAffidamento
                                  });
                }

            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Removes period rows for both yearly hospital stays before the stay rows themselves,
        /// keyed by each Ricovero's Id.
        /// </summary>
        private void DeleteRicoveri(BaseDichiarazione Dichiarazione)
        {
            try
            {
                // Both Ricovero objects are dereferenced, so they must be set; ICRIC_RicoveriGet
                // ensures that on load.
                Connection.Execute(GetCommand("cmdRicoveriPeriodiDelete"), new
                                  {
                                      Dichiarazione.RicoveroAnnoCorrente.Id
                                  });
                Connection.Execute(GetCommand("cmdRicoveriPeriodiDelete"), new
                                 {
                                     Dichiarazione.RicoveroAnnoPrecedente.Id
                                 });
                // Stay rows are deleted only after their periods.
                Connection.Execute(GetCommand("cmdRicoveroDelete"), new
                               {
                                   Dichiarazione.RicoveroAnnoCorrente.Id
                               });
                Connection.Execute(GetCommand("cmdRicoveroDelete"), new
                               {
                                   Dichiarazione.RicoveroAnnoPrecedente.Id
                               });

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Removes ACC_AS_PS hospital-stay periods and then the per-year stay rows, both by
        /// declaration id.
        /// </summary>
        private void DeleteRicoveriAS(BaseDichiarazione Dichiarazione)
        {
            try
            {
                var dic = (ACC_AS_PS)Dichiarazione;
                // Periods go first because they reference the stay rows removed by the next
                // command.
                Connection.Execute(GetCommand("cmdRicoveriACC_ASPS_PeriodiDelete"), new
                               {
                                   idDichiarazione = dic.Id
                               });
                Connection.Execute(GetCommand("cmdRicoveriACC_ASPS_DichDelete"), new
                               {
                                   idDichiarazione = dic.Id
                               });


            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Removes Italian and foreign stays for a declaration by its id; returns true unless a
        /// command throws.
        /// </summary>
        private bool DeleteSoggiorni(int IdDichiarazione)
        {
            try
            {
                Connection.Execute(GetCommand("cmdSoggiorniItaliaDichDelete"), new
                                 {
                                     IdDichiarazione
                                 });
                Connection.Execute(GetCommand("cmdSoggiorniEsteroDichDelete"), new
                                 {
                                     IdDichiarazione
                                 });


                // The affected-row counts are not checked, so a declaration with no stays still
                // yields true.
                return true;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Inserts the other parent's identity document under the declaration id and returns the
        /// new id, or -1 if no row was written.
        /// </summary>
        private int Documento_AltroGen_Insert(Documento item, int iddichiarazione)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       iddichiarazione,
                                                       item.IdTipoDocumento,
                                                       item.Numero,
                                                       item.RilasciatoDa,
                                                       DataRilascio = GetDate(item.DataRilascio),
                                                       DataScadenza = GetDate(item.DataScadenza)
                                                   });
                if (Connection.Execute(GetCommand("cmdDocumentoAltroGenInsert"), param) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;

        }
        /// <summary>
        /// Same as Documento_AltroGen_Insert but through the legal-representative document command;
        /// both pass the issue and expiry dates through GetDate.
        /// </summary>
        private int Documento_Gen_RL_Insert(Documento item, int iddichiarazione)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       iddichiarazione,
                                                       item.IdTipoDocumento,
                                                       item.Numero,
                                                       item.RilasciatoDa,
                                                       DataRilascio = GetDate(item.DataRilascio),
                                                       DataScadenza = GetDate(item.DataScadenza)
                                                   });
                if (Connection.Execute(GetCommand("cmdDocumentoGenRlInsert"), param) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Loads the institute for an attendance declaration when the age flag is set and the
        /// institute change type is ModelloOriginario; always leaves Istituto non-null.
        /// </summary>
        private void FrequenzaGet(ICRIC_Frequenza ret, int IdDichiarazione, int AnnoCorrente)
        {
            try
            {
                // Both conditions must hold; the age flag with another change type skips the query
                // and falls through to the empty institute.
                if (ret.FlagEtaCompresa5_6_15_16 && ret.IdTipoCambioIstituto == (int)TipoCambioIstituto.ModelloOriginario)
                {
                    ret.Istituto = Connection.Query<Istituto, StatoPVComune, Indirizzo, Contatto, Istituto>(
                                                         GetCommand("cmdIstitutoGet"),
                                                         (ist, spc, ind, cont) =>
                                                         {
                                                             if (ist != null)
                                                             {
                                                                 if (cont != null)
                                                                     ist.Contatto = cont;
                                                                 if (ind != null)
                                                                 {
                                                                     if (spc != null)
                                                                         ind.StatoPVComune = spc;
                                                                     ist.Indirizzo = ind;
                                                                 }
                                                             }
                                                             // The lambda also assigns ret.Istituto, and
                                                             // FirstOrDefault's result below assigns it again
                                                             // with the same object.
                                                             ret.Istituto = ist;
                                                             return ist;
                                                         }, new { IdIstituto = ret.IdIstituto }, splitOn: "Provincia,Via,IdContatto")
                                                                                    .FirstOrDefault();
                }
                // When the query was skipped or found nothing, an empty Istituto is used so the
                // view always has an object to bind.
                if (ret.Istituto == null)
                    ret.Istituto = new Istituto();
            }
            catch (Exception)
            {

                throw;
            }

        }
       
        /// <summary>
        /// Turns unset dates into null so they are stored as NULL: null or any value not above
        /// DateTime.MinValue gives null, e.g. default(DateTime) becomes null while a real date
        /// passes through.
        /// </summary>
        private DateTime? GetDate(DateTime? data)
        {
            DateTime? dataSql = null;
            if (data != null && data > DateTime.MinValue)
                dataSql = data;
            return dataSql;
        }

        /// <summary>
        /// Writes the accompaniment model row for an ICRIC declaration; true when a row was
        /// written.
        /// </summary>
        private bool ICRIC_DichInsert(ICRIC_Accompagnamento item, int IdDichiarazione)
        {
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                 new
                                                 {
                                                     iddichiarazione = IdDichiarazione,
                                                     noResidenzaDich = item.FlagNoDichResidDichiarante,
                                                     item.IsConsegnatoCert
                                                 });

                return Connection.Execute(GetCommand("cmdICRIC_AccompagnamentoInsert"), param) > 0;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Inserts each period of a hospital stay under the given stay id; returns true once the
        /// loop finishes, including for an empty list.
        /// </summary>
        private bool ICRIC_PeriodiRicoveroInsert(ObservableCollection<Periodo> periodi, int idRicovero)
        {
            bool res = false;
            try
            {
                // Each period's affected-row count is ignored; only an exception stops the loop,
                // leaving the earlier periods saved.
                foreach (Periodo per in periodi)
                {
                    var param = new DynamicParameters(
                                                         new
                                                         {
                                                             IdRicovero = idRicovero,
                                                             per.Dal,
                                                             per.Al
                                                         });
                    Connection.Execute(GetCommand("cmdPeriodoRicoveroInsert"), param);
                }
                res = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return res;

        }

        /// <summary>
        /// Loads the current-year and prior-year hospital stays with their periods, putting empty
        /// Ricovero objects where none are stored.
        /// </summary>
        private void ICRIC_RicoveriGet(BaseDichiarazione ret, int IdDichiarazione, int AnnoCorrente)
        {
            try
            {
                // The ?? substitutes an empty Ricovero when no row exists, so the IsAnnoCorrente
                // assignments below never see null.
                ret.RicoveroAnnoCorrente = Connection.Query<Ricovero>(GetCommand("cmdRicoveriGet"),
                                new
                                {
                                    idDichiarazione = ret.Id,
                                    AnnoCorrente
                                }, buffered: true).FirstOrDefault() ?? new Ricovero();
                // IsAnnoCorrente is set from the query year, not read from the database: true for
                // AnnoCorrente, false for AnnoCorrente - 1.
                ret.RicoveroAnnoCorrente.IsAnnoCorrente = true;
                ret.RicoveroAnnoPrecedente = Connection.Query<Ricovero>(GetCommand("cmdRicoveriGet"),
                               new
                               {
                                   idDichiarazione = ret.Id,
                                   AnnoCorrente = AnnoCorrente - 1
                               }, buffered: true).FirstOrDefault() ?? new Ricovero();
                ret.RicoveroAnnoPrecedente.IsAnnoCorrente = false;
                // Periods are loaded by each stay's Id; for a substituted empty Ricovero that Id
                // is the default value.
                if (ret.RicoveroAnnoCorrente != null)
                {
                    var periodiRiocoviAnnoCorr = Connection.Query<Periodo>(GetCommand("cmdPeriodiRicoveroGet"),
                                             new
                                             {
                                                 idRicovero = ret.RicoveroAnnoCorrente.Id
                                             }).ToList();
                    if (periodiRiocoviAnnoCorr != null)
                        ret.RicoveroAnnoCorrente.Periodi = new ObservableCollection<Periodo>(periodiRiocoviAnnoCorr.ToList());
                }

                if (ret.RicoveroAnnoPrecedente != null)
                {
                    var periodiRiocoviAnnoPrec = Connection.Query<Periodo>(GetCommand("cmdPeriodiRicoveroGet"),
                                                new
                                                {
                                                    idRicovero = ret.RicoveroAnnoPrecedente.Id
                                                }).ToList();
                    if (periodiRiocoviAnnoPrec != null)
                        ret.RicoveroAnnoPrecedente.Periodi = new ObservableCollection<Periodo>(periodiRiocoviAnnoPrec.ToList());
                }





            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Inserts one yearly hospital-stay row for a declaration and returns its id, or -1 if no
        /// row was written; the current-stay date goes through GetDate.
        /// </summary>
        private int ICRIC_RicoveroInsert(Ricovero item, int iddichiarazione, int anno)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       iddichiarazione,
                                                       anno,
                                                       item.Gratuito,
                                                       item.AttualmenteRicoverato,
                                                       DataAttualRicovero = GetDate(item.DataAttualRicovero),
                                                       item.InPassatoGratuito
                                                   });
                if (Connection.Execute(GetCommand("cmdRicoveroInsert"), param) > 0)
                    result = GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Inserts the institute's contact first and then the institute row that references it;
        /// returns the institute id, or -1.
        /// </summary>
        private int IstitutoInsert(Istituto item)
        {
            int result = -1;
            try
            {
                // Item.Contatto and item.Indirizzo.StatoPVComune are read without checks, so the
                // institute must carry both.
                int idContatto = ContattoInsert(item.Contatto);

                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       item.Denominazione,
                                                       item.CodiceMeccanografico,
                                                       item.CodiceFiscale,
                                                       item.Indirizzo.StatoPVComune.Provincia,
                                                       item.Indirizzo.StatoPVComune.Comune,
                                                       item.Indirizzo.Via,
                                                       item.Indirizzo.Cap,
                                                       IdContatto = idContatto
                                                   });
                if (Connection.Execute(GetCommand("cmdIstitutoInsert"), param) > 0)
                    result = GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Inserts a package with its file name and creation date and returns its id, or -1 if no
        /// row was written.
        /// </summary>
        private int PackageInsert(Package package)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       package.NomeFile,
                                                       package.DataCreazione
                                                   });
                if (Connection.Execute(GetCommand("cmdPackageInsert"), param) > 0)
                    result = GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Inserts one ACC_AS_PS hospital-stay period linked to both the yearly stay row and the
        /// declaration; the type column comes from TipologiaRicoveroASPS.
        /// </summary>
        private bool PeriodoRicoveroAS_PS_Insert(RicoveroACCASPS item, int IdRicovero, int IdDichiarazione)
        {
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                 new
                                                 {
                                                     IdRicoveroACC_AS_PS = IdRicovero,
                                                     TipoRicovero = (int)item.TipologiaRicoveroASPS,
                                                     item.Istituto,
                                                     item.DataInizio,
                                                     item.DataFine,
                                                     item.Importo,
                                                     IdDichiarazione
                                                 });

                return Connection.Execute(GetCommand("cmdPeriodoRicoveroAS_PS_Insert"), param) > 0;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Inserts the presenter with birth date and flattened residence and returns its id, or -1;
        /// IndirizzoResidenza and its StatoPVComune must be set.
        /// </summary>
        private int PresentatoreInsert(Presentatore item)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       item.IdTipoSoggetto,
                                                       item.CodiceFiscale,
                                                       item.Nome,
                                                       item.Cognome,
                                                       DataNascita = GetDate(item.DataNascita),
                                                       item.IndirizzoResidenza.StatoPVComune.CodiceStato,
                                                       item.IndirizzoResidenza.StatoPVComune.Provincia,
                                                       item.IndirizzoResidenza.StatoPVComune.Comune,
                                                       item.IndirizzoResidenza.StatoPVComune.CittaEstero,
                                                       item.IndirizzoResidenza.Via,
                                                       item.IndirizzoResidenza.Cap,
                                                       item.DescrTipoSoggetto
                                                   });
                if (Connection.Execute(GetCommand("cmdPresentatoreInsert"), param) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Inserts a legal representative and returns its id, or -1; changes item.IdInQualitaDi on
        /// the passed object.
        /// </summary>
        private int RapppresentanteLegaleInsert(RappresentanteLegale item)
        {
            int result = -1;
            try
            {
                // Values above 1 are stored one lower, e.g. 3 becomes 2 and 1 stays 1;
                // BaseDichiarazioneGet adds the one back on load for stored values above 1.
                if (item.IdInQualitaDi > 1)
                    item.IdInQualitaDi -= 1;
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       item.IdTipoCfPIva,
                                                       item.CodiceFiscale,
                                                       item.PartitaIva,
                                                       item.Nome,
                                                       item.Cognome,
                                                       DataNascita = GetDate(item.DataNascita),
                                                       CodiceStatoNascita = item.StatoPVComuneNascita.CodiceStato,
                                                       ProvinciaNascita = item.StatoPVComuneNascita.Provincia,
                                                       ComuneNascita = item.StatoPVComuneNascita.Comune,
                                                       CittaEsteroNascita = item.StatoPVComuneNascita.CittaEstero,
                                                       item.IdInQualitaDi,
                                                       item.FlagPresDatiResidenza,
                                                       item.IndirizzoResidenza.StatoPVComune.CodiceStato,
                                                       item.IndirizzoResidenza.StatoPVComune.Provincia,
                                                       item.IndirizzoResidenza.StatoPVComune.Comune,
                                                       item.IndirizzoResidenza.StatoPVComune.CittaEstero,
                                                       item.IndirizzoResidenza.Via,
                                                       item.IndirizzoResidenza.Cap,
                                                       item.Denominazione
                                                   });
                if (Connection.Execute(GetCommand("cmdRappresentanteLegaleInsert"), param) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Loads the current-year ACC_AS_PS hospital-stay row and splits its periods by type into
        /// two single current stays and two lists; an empty object replaces a missing row.
        /// </summary>
        private void RicoveriAC_ACC_AS_PS_Get(ACC_AS_PS ret, int Anno)
        {
            try
            {
                // Year Anno selects the row; ACC_AS_PS_Get passes AnnoCorrente here and
                // AnnoCorrente - 1 to the prior-year loader.
                ret.DatiRicoveroAnnoInCorso = Connection.Query<RicoveriACCASPSAnnoInCorso>(GetCommand("cmdRicoveriACC_AS_PS_Get"),
                                                        new
                                                        {
                                                            idDichiarazione = ret.Id,
                                                            Anno
                                                        }, buffered: true).FirstOrDefault();
                if (ret.DatiRicoveroAnnoInCorso != null)
                {
                    var listRic = Connection.Query<RicoveroACCASPS>(GetCommand("cmdPeriodiRicoveroACC_AS_PS_Get"),
                                    new
                                    {
                                        idRicAS_PS = ret.DatiRicoveroAnnoInCorso.Id
                                    }).ToList();
                    if (listRic != null)
                    {
                        // Only the first period of each "current" type is kept, since these
                        // properties hold a single stay.
                        ret.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoSSN = listRic.Where(x => x.IdTipoRicovero_ACC_AS_PS == (int)ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_AC_CARICO_SSN_CORRENTE)
                                                                                                     .FirstOrDefault();
                        ret.DatiRicoveroAnnoInCorso.DatiRicoveroCorrenteCaricoProprio = listRic.Where(x => x.IdTipoRicovero_ACC_AS_PS == (int)ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_AC_CARICO_PROPRIO_CORRENTE)
                                                                                                     .FirstOrDefault();
                        // The two list properties get every period of their type, so a type can
                        // map to zero, one or many entries.
                        ret.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoSSN = new ObservableCollection<RicoveroACCASPS>(listRic
                                                                                                     .Where(x => x.IdTipoRicovero_ACC_AS_PS == (int)ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_PS_AC_CARICO_SSN)
                                                                                                     .ToList());
                        ret.DatiRicoveroAnnoInCorso.DatiRicoveriCaricoProprio = new ObservableCollection<RicoveroACCASPS>(listRic.
                                                                                                     Where(x => x.IdTipoRicovero_ACC_AS_PS == (int)ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_PS_AC_CARICO_PROPRIO)
                                                                                                     .ToList());
                    }
                }
                else ret.DatiRicoveroAnnoInCorso = new RicoveriACCASPSAnnoInCorso();

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Inserts the current-year stay row with its five flags, then the periods selected by
        /// those flags, all linked to the new row id.
        /// </summary>
        private void RicoveriAC_ACC_AS_PS_Insert(RicoveriACCASPSAnnoInCorso item, int anno, int iddichiarazione)
        {
            try
            {
                int idRicAS_PS = -1;
                DynamicParameters param = new DynamicParameters(
                                                 new
                                                 {
                                                     iddichiarazione,
                                                     anno,
                                                     item.HasNotRicovero,
                                                     item.HasRicoveroCaricoSSN,
                                                     item.HasRicoveroCaricoProprio,
                                                     item.HasRicoveroCorrenteCaricoSSN,
                                                     item.HasRicoveroCorrenteCaricoProrprio
                                                 });
                // If this insert writes nothing, idRicAS_PS stays -1 and any periods below are
                // still inserted with -1.
                if (Connection.Execute(GetCommand("cmdRicAC_ASPSInsert"), param) > 0)
                    idRicAS_PS = this.GetIdentity();
                // Each list is written only when its flag is set, so lists kept behind a cleared
                // flag are not saved.
                if (item.HasRicoveroCaricoSSN)
                {
                    foreach (RicoveroACCASPS ricovero in item.DatiRicoveriCaricoSSN)
                        PeriodoRicoveroAS_PS_Insert(ricovero, idRicAS_PS, iddichiarazione);
                }
                if (item.HasRicoveroCaricoProprio)
                {
                    foreach (RicoveroACCASPS ricovero in item.DatiRicoveriCaricoProprio)
                        PeriodoRicoveroAS_PS_Insert(ricovero, idRicAS_PS, iddichiarazione);
                }
                // The current SSN stay is stamped with its type, both as id and enum, before
                // insert, because PeriodoRicoveroAS_PS_Insert reads the enum for the type column.
                if (item.HasRicoveroCorrenteCaricoSSN)
                {
                    item.DatiRicoveroCorrenteCaricoSSN.IdTipoRicovero_ACC_AS_PS = (int)ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_AC_CARICO_SSN_CORRENTE;
                    item.DatiRicoveroCorrenteCaricoSSN.TipologiaRicoveroASPS = ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_AC_CARICO_SSN_CORRENTE;
                    PeriodoRicoveroAS_PS_Insert(item.DatiRicoveroCorrenteCaricoSSN, idRicAS_PS, iddichiarazione);
                }
                // The current self-paid stay is inserted with the type it already carries; no type
                // is set on it here.
                if (item.HasRicoveroCorrenteCaricoProrprio)
                    PeriodoRicoveroAS_PS_Insert(item.DatiRicoveroCorrenteCaricoProprio, idRicAS_PS, iddichiarazione);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the prior-year ACC_AS_PS hospital-stay row and fills only its two lists from the
        /// periods; an empty object replaces a missing row.
        /// </summary>
        private void RicoveriAP_ACC_AS_PS_Get(ACC_AS_PS ret, int Anno)
        {
            try
            {
                // The same command as the current-year loader, distinguished only by the Anno
                // parameter.
                ret.DatiRicoveroAnnoPrecedente = Connection.Query<RicoveriACCASPS>(GetCommand("cmdRicoveriACC_AS_PS_Get"),
                                                       new
                                                       {
                                                           idDichiarazione = ret.Id,
                                                           Anno
                                                       }, buffered: true).FirstOrDefault();
                if (ret.DatiRicoveroAnnoPrecedente != null)
                {
                    var listRic = Connection.Query<RicoveroACCASPS>(GetCommand("cmdPeriodiRicoveroACC_AS_PS_Get"),
                                    new
                                    {
                                        idRicAS_PS = ret.DatiRicoveroAnnoPrecedente.Id
                                    }).ToList();
                    if (listRic != null)
                    {
                     
                        // The prior year has no single "current" stays, so only the SSN and
                        // self-paid list types are extracted.
                        ret.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoSSN = new ObservableCollection<RicoveroACCASPS>(listRic
                                                                                                     .Where(x => x.IdTipoRicovero_ACC_AS_PS == (int)ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_PS_AC_CARICO_SSN)
                                                                                                     .ToList());
                        ret.DatiRicoveroAnnoPrecedente.DatiRicoveriCaricoProprio = new ObservableCollection<RicoveroACCASPS>(listRic.
                                                                                                     Where(x => x.IdTipoRicovero_ACC_AS_PS == (int)ModelEnum.TIPOLOGIA_RICOVERO_ACC_AS_PS.RICOVERO_PS_AC_CARICO_PROPRIO)
                                                                                                     .ToList());
                    }
                }
                else ret.DatiRicoveroAnnoPrecedente = new RicoveriACCASPS();
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Prior-year counterpart of RicoveriAC_ACC_AS_PS_Insert with three flags and only the two
        /// list types of periods.
        /// </summary>
        private void RicoveriAP_ACC_AS_PS_Insert(RicoveriACCASPS item, int anno, int iddichiarazione)
        {
            try
            {
                int idRicAS_PS = -1;
                DynamicParameters param = new DynamicParameters(
                                                 new
                                                 {
                                                     iddichiarazione,
                                                     anno,
                                                     item.HasNotRicovero,
                                                     item.HasRicoveroCaricoSSN,
                                                     item.HasRicoveroCaricoProprio
                                                 });
                // As in the current-year version, -1 remains if the row insert wrote nothing and
                // the periods then link to it.
                if (Connection.Execute(GetCommand("cmdRicAP_ASPSInsert"), param) > 0)
                    idRicAS_PS = this.GetIdentity();
                if (item.HasRicoveroCaricoSSN)
                {
                    foreach (RicoveroACCASPS ricovero in item.DatiRicoveriCaricoSSN)
                        PeriodoRicoveroAS_PS_Insert(ricovero, idRicAS_PS, iddichiarazione);
                }
                if (item.HasRicoveroCaricoProprio)
                {
                    foreach (RicoveroACCASPS ricovero in item.DatiRicoveriCaricoProprio)
                        PeriodoRicoveroAS_PS_Insert(ricovero, idRicAS_PS, iddichiarazione);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// For each year, saves either the single Italian address or the list of foreign stays,
        /// chosen by IsSoggiornoItalia; anno is the emission year and anno - 1 the prior year.
        /// </summary>
        private void SoggiorniACC_AS_PSInsert(ACC_AS_PS item, int anno, int iddichiarazione)
        {
            try
            {
                // Example: with emission year 2017 and the prior year not in Italy, each foreign
                // stay is saved under 2016 and SoggiornoItalia is ignored.
                if (item.SoggiorniAnnoPrecedente.IsSoggiornoItalia)
                    SoggiornoItaliaInsert(item.SoggiorniAnnoPrecedente.SoggiornoItalia, anno - 1, iddichiarazione);
                else
                    SoggiorniEsteroInsert(item.SoggiorniAnnoPrecedente.SoggiorniEstero, anno - 1, iddichiarazione);

                if (item.SoggiorniAnnoCorrente.IsSoggiornoItalia)
                    SoggiornoItaliaInsert(item.SoggiorniAnnoCorrente.SoggiornoItalia, anno, iddichiarazione);
                else
                    SoggiorniEsteroInsert(item.SoggiorniAnnoCorrente.SoggiorniEstero, anno, iddichiarazione);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Loads foreign stays for Anno - 1 and Anno into the two yearly stay objects, which must
        /// already exist on ret.
        /// </summary>
        private void SoggiorniEsteroACC_AS_PS_Get(ACC_AS_PS ret, int Anno)
        {

            // Columns from CodiceStato fill StatoPVComune, from Via the address and from Dal the
            // period; the lambda writes into ind, so every row needs address columns.
            var soggiorniEsteroPrec = Connection.Query<SoggiornoEstero, StatoPVComune, Indirizzo, Periodo, SoggiornoEstero>(GetCommand("cmdSoggEsteroACC_AS_PS_Get"),
                                                        (sogg, spc, ind, per) =>
                                                        {
                                                            ind.StatoPVComune = spc;
                                                            sogg.Indirizzo = ind;
                                                            sogg.Periodo = per;
                                                            return sogg;
                                                        },
                                                        new { IdDichiarazione = ret.Id, Anno = Anno - 1 },
                                                        splitOn: "CodiceStato,Via,Dal").ToList();

            if (soggiorniEsteroPrec != null)
                ret.SoggiorniAnnoPrecedente.SoggiorniEstero = new ObservableCollection<SoggiornoEstero>(soggiorniEsteroPrec.ToList());

            // The current-year query repeats the previous one with Anno instead of Anno - 1; an
            // empty result gives an empty collection.
            var soggiorniEsteroCorr = Connection.Query<SoggiornoEstero, StatoPVComune, Indirizzo, Periodo, SoggiornoEstero>(GetCommand("cmdSoggEsteroACC_AS_PS_Get"),
                                                         (sogg, spc, ind, per) =>
                                                         {
                                                             ind.StatoPVComune = spc;
                                                             sogg.Indirizzo = ind;
                                                             sogg.Periodo = per;
                                                             return sogg;
                                                         },
                                                         new { IdDichiarazione = ret.Id, Anno = Anno },
                                                         splitOn: "CodiceStato,Via,Dal").ToList();

            if (soggiorniEsteroCorr != null)
                ret.SoggiorniAnnoCorrente.SoggiorniEstero = new ObservableCollection<SoggiornoEstero>(soggiorniEsteroCorr.ToList());
        }

        /// <summary>
        /// Inserts one foreign-stay row per entry for the given year and declaration; each entry's
        /// address, StatoPVComune and period must be set.
        /// </summary>
        private void SoggiorniEsteroInsert(ObservableCollection<SoggiornoEstero> soggiorni, int anno, int iddichiarazione)
        {
            try
            {
                // Affected-row counts are not checked; an exception stops the loop with earlier
                // rows already saved.
                foreach (SoggiornoEstero item in soggiorni)
                {
                    DynamicParameters param = new DynamicParameters(
                                                     new
                                                     {
                                                         iddichiarazione,
                                                         anno,
                                                         item.Indirizzo.StatoPVComune.CodiceStato,
                                                         item.Indirizzo.StatoPVComune.Provincia,
                                                         item.Indirizzo.StatoPVComune.Comune,
                                                         item.Indirizzo.StatoPVComune.CittaEstero,
                                                         item.Indirizzo.Via,
                                                         item.Indirizzo.Cap,
                                                         item.Periodo.Dal,
                                                         item.Periodo.Al
                                                     });
                    Connection.Execute(GetCommand("cmdSoggiornoEsteroInsert"), param);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the Italian stay address for Anno - 1 and Anno; a missing row sets that year's
        /// SoggiornoItalia to null, which ACC_AS_PS_Get then replaces.
        /// </summary>
        private void SoggiornoItaACC_AS_PS_Get(ACC_AS_PS ret, int Anno)
        {
            // Columns from CodiceStato fill StatoPVComune, which is attached only when both it and
            // the address were returned.
            ret.SoggiorniAnnoPrecedente.SoggiornoItalia = Connection.Query<Indirizzo, StatoPVComune, Indirizzo>(GetCommand("cmdSoggItaACC_AS_PS_Get"),
                                                                                                (ind, statopvcomune) =>
                                                                                                {
                                                                                                    if (statopvcomune != null && ind != null)
                                                                                                        ind.StatoPVComune = statopvcomune;
                                                                                                    return ind;
                                                                                                },
                                                                                             new { IdDichiarazione = ret.Id, Anno = Anno - 1 },
                                                                                             splitOn: "CodiceStato").FirstOrDefault();

            ret.SoggiorniAnnoCorrente.SoggiornoItalia = Connection.Query<Indirizzo, StatoPVComune, Indirizzo>(GetCommand("cmdSoggItaACC_AS_PS_Get"),
                                                                                           (ind, statopvcomune) =>
                                                                                           {
                                                                                               if (statopvcomune != null && ind != null)
                                                                                                   ind.StatoPVComune = statopvcomune;
                                                                                               return ind;
                                                                                           },
                                                                                        new { IdDichiarazione = ret.Id, Anno = Anno },
                                                                                        splitOn: "CodiceStato").FirstOrDefault();


        }

        /// <summary>
        /// Inserts one Italian-stay address for the given year and declaration; item.StatoPVComune
        /// must be set.
        /// </summary>
        private void SoggiornoItaliaInsert(Indirizzo item, int anno, int iddichiarazione)
        {
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       iddichiarazione,
                                                       anno,
                                                       item.StatoPVComune.CodiceStato,
                                                       item.StatoPVComune.Provincia,
                                                       item.StatoPVComune.Comune,
                                                       item.StatoPVComune.CittaEstero,
                                                       item.Via,
                                                       item.Cap
                                                   });
                Connection.Execute(GetCommand("cmdSoggiornoItaliaInsert"), param);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts the holder with birth date, flattened residence and marital status and returns
        /// its id, or -1; item.Residenza and its StatoPVComune must be set.
        /// </summary>
        private int TitolareInsert(Titolare item)
        {
            int result = -1;
            try
            {
                DynamicParameters param = new DynamicParameters(
                                                   new
                                                   {
                                                       item.CodiceFiscale,
                                                       item.Nome,
                                                       item.Cognome,
                                                       DataNascita = GetDate(item.DataNascita),
                                                       item.Residenza.StatoPVComune.CodiceStato,
                                                       item.Residenza.StatoPVComune.Provincia,
                                                       item.Residenza.StatoPVComune.Comune,
                                                       item.Residenza.StatoPVComune.CittaEstero,
                                                       item.Residenza.Via,
                                                       item.Residenza.Cap,
                                                       item.IdTipoStatoCivile
                                                   });
                if (Connection.Execute(GetCommand("cmdTitolareInsert"), param) > 0)
                    result = this.GetIdentity();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Stamps each declaration in the package with the package id; stops with false as soon as
        /// one update reports a negative count.
        /// </summary>
        private bool UpdateIdPackageDich(int IdPackage, Package package)
        {
            try
            {
                // The package's typed lists are joined into one BaseDichiarazione sequence in the
                // order written here, so each entry gets its own update command.
                var dichs = new ObservableCollection<BaseDichiarazione>(package.DichACC_AS_PS
                                                                .Concat<BaseDichiarazione>(package.DichICLAV)
                                                                .Concat<BaseDichiarazione>(package.DichICRICAccompagnamento)
                                                                .Concat<BaseDichiarazione>(package.DichICRICFrequenza)
                                                                .Concat<BaseDichiarazione>(package.DichACC_AS_PS).ToList());

                foreach (BaseDichiarazione dic in dichs)
                {
                    DynamicParameters param = new DynamicParameters(
                                                       new
                                                       {
                                                           IdDichiarazione = dic.Id,
                                                           IdPackage
                                                       });

                    // Zero affected rows does not stop the loop; only a negative count returns
                    // false, leaving earlier declarations already updated.
                    if (Connection.Execute(GetCommand("cmdUpdateIdPackageDich"), param) < 0)
                        return false;
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }


        #endregion
     


    }
}
