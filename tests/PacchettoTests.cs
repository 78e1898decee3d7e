/*
 * Impacchetta loads every unpacked declaration for the view model's year, routes each to the
 * package list of its model, then cleans default fields on the whole package. The package is
 * serialized with ObjToXml and transformed by the view model, which needs the stylesheets the base
 * class copied into the working directory. The first test stores one declaration of each of the
 * four models, checks the XML against the schema and the validation library, then records and
 * unlocks the package. The second breaks one postal code and expects the schema error to name that
 * field.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Enums;
using DichiarazioniOfflineWPF2017.Helpers;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.ViewModels;
using ValidazioneDichRespInvCiv2017;
using Xunit;

namespace DichiarazioniOfflineWPF2017.Tests
{
    /// <summary>
    /// Package creation end to end: declarations stored, packed through the pipeline the wizards
    /// and CreatePackage use, validated by the 003 library, recorded and unlocked.
    /// </summary>
    [Collection("Cartella applicazione")]
    public class PacchettoTests : CartellaApplicazione
    {
        /// <summary>
        /// A new BL per test instance, working on the database the base constructor opened.
        /// </summary>
        private readonly DichiarazioniBL bl = new DichiarazioniBL();

        private Package Impacchetta(CreatePackageViewModel vm)
        {
            Package pacchetto = vm.CreateNewPackageObj();
            pacchetto.Fornitore = bl.AnagraficaFornitoreGet();
            foreach (RicercaDichiarazioneResult r in bl.LoadDichToPack(vm.Anno))
            {
                // Model times ten plus indennita picks the list. For example, an ICRIC_Frequenza
                // stored with modello 1 and indennita 2 gives 12; a pair not listed is skipped.
                switch (r.IdTipoModello * 10 + r.IdTipoIndennita)
                {
                    case 20: pacchetto.DichICLAV.Add(bl.ICLAV_Get(r.Id, vm.Anno)); break;
                    case 40: pacchetto.DichACC_AS_PS.Add(bl.ACC_AS_PS_Get(r.Id, vm.Anno)); break;
                    case 11: pacchetto.DichICRICAccompagnamento.Add(bl.ICRIC_AccompagnamentoGet(r.Id, vm.Anno)); break;
                    case 12: pacchetto.DichICRICFrequenza.Add(bl.ICRIC_FrequenzaGet(r.Id, vm.Anno)); break;
                }
            }
            // Runs after every declaration is added, so the cleanup sees the whole package.
            vm.CleanUpDichiarazioniDefaultField(pacchetto);
            return pacchetto;
        }

        [Fact]
        public void QuattroModelli_Impacchettati_ValidiPerLoSchemaEPerIlValidatore_PoiSbloccati()
        {
            // Each declaration below uses a different fiscal code.
            AnagraficaFornitore fornitore = new AnagraficaFornitore { IsNew = true, IdTipoFornitore = 2, IdTipoDomiciliazione = 1, IdTipoCFPIva = 2, CodFiscPIva = "01234567897", UtentePeriferico = "1", Denominazione = "CAF ROMA" };
            fornitore.Contatto.Email = "caf@example.it";
            bl.AnagraficaFornitoreSave(fornitore);
            bl.ICLAVInsert(DichiarazioniDalTests.Compila(new ICLAV(), "RSSMRA80A01H501U", 2, 1, 0, 0));
            bl.ACC_AS_PS_Insert(DichiarazioniDalTests.Compila(new ACC_AS_PS(), "VRDLGU75B02F205A", 4, 3, 0, 2));
            bl.ICRIC_AccompagnamentoInsert(DichiarazioniDalTests.Compila(new ICRIC_Accompagnamento(), "BNCGNN70A01H501R", 1, 1, 1, 0));
            ICRIC_Frequenza frequenza = DichiarazioniDalTests.Compila(new ICRIC_Frequenza(), "NRIPLA72A01H501L", 1, 1, 2, 0);
            frequenza.FlagPresRappLeg = true;
            // Only the representative's fiscal code is set; its other fields stay as constructed.
            frequenza.Anagrafica.RappresentanteLegale.CodiceFiscale = "RSSMRA80A01H501U";
            frequenza.RicoveroAnnoPrecedente.InPassatoGratuito = true;
            frequenza.RicoveroAnnoPrecedente.Periodi.Add(new Periodo { Dal = new DateTime(2016, 2, 1), Al = new DateTime(2016, 2, 20) });
            bl.ICRIC_FrequenzaInsert(frequenza);

            CreatePackageViewModel vm = new CreatePackageViewModel();
            // Constructing the view model already loads the four stored declarations.
            Assert.Equal(4, vm.DichiarazioniResult.Count);
            Package pacchetto = Impacchetta(vm);
            // The serialized package goes through the view model's transform, and the result must
            // pass the schema.
            string xml = vm.TransformXML(XMLUtils.ObjToXml<Package>(pacchetto));
            Assert.Equal(VALIDATION_RESULT.Valid, vm.ValidateTrasformed(xml));
            XElement[] dichiarazioni = XDocument.Parse(xml).Root.Elements("Dichiarazione").ToArray();
            Assert.Equal(4, dichiarazioni.Length);
            // Each declaration carries what was entered, e.g. the hospital-stay period, and one Stringa only.
            Assert.Contains(dichiarazioni, d => d.Descendants("RicoveroAnnoPrecedente").Descendants("Dal").Any(x => x.Value.StartsWith("2016-02-01")));
            Assert.All(dichiarazioni, d => Assert.Single(d.Descendants("Stringa")));

            // The file is written in the working directory, which the validation library is
            // pointed at; the library must report Valido for it.
            string file = Path.Combine(Environment.CurrentDirectory, "PACCHETTO1.xml");
            FileUtils.WriteTextFile(file, xml);
            Assert.Equal("Valido", new ValidatoreDichiarazioni(Environment.CurrentDirectory).ValidaSingoloFile(file));

            // Name and date are set only now, just before recording the package.
            pacchetto.NomeFile = "PACCHETTO1";
            pacchetto.DataCreazione = DateTime.Now;
            Assert.True(bl.UpdateDichAfterPackage(pacchetto));
            Assert.Empty(bl.LoadDichToPack(2017));
            Assert.True(bl.UnlockPackage(bl.PackagesGet().Single().IdPackage));
            // After unlocking, all four declarations are ready for packing again.
            Assert.Equal(4, bl.LoadDichToPack(2017).Count());
        }

        [Fact]
        public void CampoRifiutatoDalloSchema_ErroreCheNominaIlCampo()
        {
            // A supplier with only the type and identifier fields set is enough for this package.
            bl.AnagraficaFornitoreSave(new AnagraficaFornitore { IsNew = true, IdTipoFornitore = 1, IdTipoCFPIva = 1, CodFiscPIva = "RSSMRA80A01H501U" });
            ICLAV dich = DichiarazioniDalTests.Compila(new ICLAV(), "RSSMRA80A01H501U", 2, 1, 0, 0);
            // A postal code containing a letter, which the schema must reject.
            dich.Anagrafica.Titolare.Residenza.Cap = "00A00";
            bl.ICLAVInsert(dich);

            CreatePackageViewModel vm = new CreatePackageViewModel();
            string xml = vm.TransformXML(XMLUtils.ObjToXml<Package>(Impacchetta(vm)));
            // Validates against the XSD path relative to the working directory; the last error
            // reported is the postal code one, named Cap with an E06 message.
            ValidationError errore = new CreatePackageValidator(vm).IsValidXml(xml, @"XSD\InvCiv_2017_V1.xsd").Last();
            Assert.Equal("Cap", errore.FieldName);
            Assert.StartsWith("ERRORE E06 | CAP non valido", errore.ErrorMessage);
        }
    }
}
