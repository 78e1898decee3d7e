/*
 * Exercises the declaration wizards' date and stay rules in two ways: a shared period check called
 * directly through ValidationUtils, and per-wizard validators built over view models filled by
 * hand. Each test builds a minimal declaration, asserts on the returned error list, then changes
 * one value and asserts again. The change shows which value the rule depends on. Some view models
 * are created with GetUninitializedObject, so none of their constructors or field initialisers run
 * and only the members set in the test hold values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.ViewModels;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    /// <summary>
    /// The wizards' rules: through the validators whose view model loads under Mono, otherwise
    /// through the ValidationUtils period rules the wizards call.
    /// </summary>
    public class RegoleWizardTests
    {
        /// <summary>
        /// Presentation date shared by the tests; a stay ending after it is expected to fail (see
        /// the July 10 case below).
        /// </summary>
        private static readonly DateTime Presentazione = new DateTime(2017, 6, 30);

        /// <summary>
        /// The year defaults to 2017, the campaign year every helper call passes, so a period lies
        /// outside the campaign only when a year is given.
        /// </summary>
        private static Periodo Periodo(int meseDal, int giornoDal, int meseAl, int giornoAl, int anno = 2017)
        {
            return new Periodo { Dal = new DateTime(anno, meseDal, giornoDal), Al = new DateTime(anno, meseAl, giornoAl) };
        }

        /// <summary>
        /// Builds the existing periods into an ObservableCollection and fixes campaign year 2017,
        /// reference date 2016-12-31 and the two flags; only the new period, the death date and the
        /// existing periods vary. Dal and Al are read with .Value, so both must be set.
        /// </summary>
        private static IEnumerable<ValidationError> Generico(Periodo nuovo, DateTime? decesso = null, params Periodo[] esistenti)
        {
            return ValidationUtils.ValidaDatePeriodoGenerico(new ObservableCollection<Periodo>(esistenti), Presentazione, nuovo.Dal.Value, nuovo.Al.Value, 2017, new DateTime(2016, 12, 31), true, false, decesso);
        }

        [Fact]
        public void PeriodoGenerico_FuoriAnnoSovrappostoEDopoIlDecesso()
        {
            // Feb 1-10 2017 with no other periods and no death date gives no errors, the baseline
            // the next three cases each break in one way.
            Assert.Empty(Generico(Periodo(2, 1, 2, 10)));
            // Jan 1-10 2016 falls outside campaign year 2017.
            Assert.NotEmpty(Generico(Periodo(1, 1, 1, 10, 2016)));
            // Feb 5-15 overlaps the stored Feb 1-10.
            Assert.NotEmpty(Generico(Periodo(2, 5, 2, 15), null, Periodo(2, 1, 2, 10)));
            // Mar 1-20 runs past a death on Mar 10.
            Assert.NotEmpty(Generico(Periodo(3, 1, 3, 20), new DateTime(2017, 3, 10)));
        }

        [Fact]
        public void ACC_AS_PS_RicoveroSSN_SenzaDataDecesso_PeriodoOltreLaPresentazione()
        {
            // Stringa is set to an empty instance, so the validator finds one to read.
            ACC_AS_PS_Validator validator = new ACC_AS_PS_Validator(new ACC_AS_PS_ViewModel { Item = new ACC_AS_PS { DataPresentazione = Presentazione, Stringa = new Stringa() } });
            RicoveroACCASPS ricovero = new RicoveroACCASPS { Istituto = "OSPEDALE A", DataInizio = new DateTime(2017, 5, 1), DataFine = new DateTime(2017, 5, 10) };
            // May 1-10 2017 is inside the year and before the June 30 presentation, with no other
            // stays: no errors.
            Assert.Empty(validator.ValidateRicoveroSSN(Presentazione, 2017, ricovero, new List<RicoveroACCASPS>(), new List<SoggiornoEstero>(), true, false));

            // Death on the last day of the stay; stays and a stay abroad that enclose another.
            Assert.Empty(validator.ValidateRicoveroSSN(Presentazione, 2017, ricovero, new List<RicoveroACCASPS>(), new List<SoggiornoEstero>(), true, false, ricovero.DataFine));
            // May 5-8 lies inside May 1-10, so one of the two stays encloses the other.
            RicoveroACCASPS interno = new RicoveroACCASPS { DataInizio = new DateTime(2017, 5, 5), DataFine = new DateTime(2017, 5, 8) };
            // An enclosed stay gives exactly one error, and so does an enclosed stay abroad on the
            // next line.
            Assert.Single(validator.ValidateRicoveroSSN(Presentazione, 2017, ricovero, new List<RicoveroACCASPS> { interno }, new List<SoggiornoEstero>(), true, false));
            Assert.Single(validator.ValidateRicoveroSSN(Presentazione, 2017, ricovero, new List<RicoveroACCASPS>(), new List<SoggiornoEstero> { new SoggiornoEstero { Periodo = Periodo(5, 5, 5, 8) } }, true, false));
            // The check also runs the other way: a stay abroad of May 1-10 enclosing the stay of
            // May 5-8 is reported under the field name "PERIODO ERRATO".
            Assert.Contains(validator.ValidateSoggiornoEstero(new Indirizzo(), Periodo(5, 1, 5, 10), new ObservableCollection<Periodo>(), new List<RicoveroACCASPS> { interno }, 2017, true, false), e => e.FieldName == "PERIODO ERRATO");

            // July 10 is after the June 30 presentation date, and no death date is passed.
            ricovero.DataFine = new DateTime(2017, 7, 10);
            Assert.NotEmpty(validator.ValidateRicoveroSSN(Presentazione, 2017, ricovero, new List<RicoveroACCASPS>(), new List<SoggiornoEstero>(), true, false));
        }

        [Fact]
        public void Frequenza_PeriodiCheNeRacchiudonoUnAltro()
        {
            // With no constructor run, Item and CurrentStep are the only view model state the
            // validator sees.
            Frequenza_ViewModel vm = (Frequenza_ViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Frequenza_ViewModel));
            vm.Item = new ICRIC_Frequenza { DataPresentazione = Presentazione, Stringa = new Stringa { AnnoEmissione = 2017 } };
            // Stored April 5-8 periods in both years; each period checked below, April 1-10,
            // encloses one of them.
            vm.Item.RicoveroAnnoCorrente.Periodi.Add(Periodo(4, 5, 4, 8));
            vm.Item.RicoveroAnnoPrecedente.Periodi.Add(Periodo(4, 5, 4, 8, 2016));
            Frequenza_Validator validator = new Frequenza_Validator(vm);
            // Exactly one error, for the current year and, on the next line, for the previous
            // year.
            Assert.Single(validator.ValidatePeriodoRicoveroCorr(Presentazione, 2017, new DateTime(2017, 4, 1), new DateTime(2017, 4, 10), true, false));
            Assert.Single(validator.ValidatePeriodoRicoveroPrec(new DateTime(2016, 4, 1), new DateTime(2016, 4, 10)));
            // An ongoing stay since March encloses the April period.
            vm.Item.RicoveroAnnoCorrente.AttualmenteRicoverato = true;
            vm.Item.RicoveroAnnoCorrente.DataAttualRicovero = new DateTime(2017, 3, 1);
            vm.CurrentStep = 2;
            // Exactly one error is expected here.
            Assert.Single(validator.Validate(null));
        }

        [Fact]
        public void Accompagnamento_Ricoveri_RicoveratoSenzaPeriodi()
        {
            ICRIC_Accompagnamento dich = new ICRIC_Accompagnamento();
            // A stay flagged as free of charge in the past but with no periods listed.
            dich.RicoveroAnnoCorrente.InPassatoGratuito = true;
            Accompagnamento_ViewModel vm = new Accompagnamento_ViewModel { Item = dich, CurrentStep = 1 };
            // The single error is tied to the field name "RICOVERI ANNO CORRENTE".
            Assert.Equal("RICOVERI ANNO CORRENTE", Assert.Single(new Accompagnamento_Validator(vm).Validate(null)).FieldName);

            // One period is enough; a new validator over the same view model then returns no
            // errors.
            dich.RicoveroAnnoCorrente.Periodi.Add(Periodo(2, 1, 2, 10));
            Assert.Empty(new Accompagnamento_Validator(vm).Validate(null));
        }

        [Fact]
        public void ICLAV_Step2_AnnoCorrenteChiestoSoloFinoA65Anni()
        {
            // The view model's DialogService field needs WPF: the validator gets it uninitialised.
            ICLAV_ViewModel vm = (ICLAV_ViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ICLAV_ViewModel));
            // Presentation on 2017-04-12 drives the age check.
            ICLAV dich = new ICLAV { DataPresentazione = new DateTime(2017, 4, 12), Stringa = new Stringa() };
            // Born 1950, the holder is 67 at presentation, so no current-year activity is asked
            // for.
            dich.Anagrafica.Titolare.DataNascita = new DateTime(1950, 1, 1);
            dich.AttivitaLavPrecedente.FlagNoAttivita = true;
            vm.Item = dich;
            vm.CurrentStep = 1;
            Assert.Empty(new ICLAV_Validator(vm).Validate(null));

            // Born 1960, the holder is 57, and the single error is on the field "ATTIVITA' ANNO
            // CORRENTE".
            dich.Anagrafica.Titolare.DataNascita = new DateTime(1960, 1, 1);
            Assert.Equal("ATTIVITA' ANNO CORRENTE", Assert.Single(new ICLAV_Validator(vm).Validate(null)).FieldName);
        }

        [Fact]
        public void RicercaSblocca_SenzaCriteri_Errore_AnnoDelCaricamentoNotificato()
        {
            // Empty search parameters give one error.
            RicercaSbloccaViewModel vm = new RicercaSbloccaViewModel { Item = new RicercaDichiarazionePars() };
            Assert.Single(new RicercaSbloccaValidator(vm).Validate(null));
            // The window's year box hears the campaign year set when the window loads.
            List<string> cambiati = new List<string>();
            // The handler is attached after the first check, so only changes made by
            // OnWindowLoaded are recorded.
            vm.Item.PropertyChanged += (sender, e) => cambiati.Add(e.PropertyName);
            vm.OnWindowLoaded();
            // Exactly one notification, for AnnoEmissione, and afterwards the same parameters
            // pass.
            Assert.Equal(new[] { "AnnoEmissione" }, cambiati);
            Assert.Empty(new RicercaSbloccaValidator(vm).Validate(null));
        }
    }
}
