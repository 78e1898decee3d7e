/*
 * Models one transmission package as the root object that XmlSerializer writes and reads, plus one
 * row of the package-validation grid. In Package, the members marked XmlIgnore stay out of the
 * XML, while the header values, the supplier and the four lists of declarations make up the
 * document. PackageToValidate calls NotifyPropertyChanged from the setters of its selection,
 * state, outcome and error-file properties, so a grid bound to it can follow a validation as it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Pacchetto di trasmissione: radice dell'XML serializzato con XmlSerializer.
    /// </summary>
    public class Package : BaseModel
    {
        public Package()
        {
            DichACC_AS_PS = new List<BaseDichiarazione>();
            DichICLAV = new List<BaseDichiarazione>();
            DichICRICAccompagnamento = new List<BaseDichiarazione>();
            DichICRICFrequenza = new List<BaseDichiarazione>();
        }

        /// <summary>
        /// Id, file name and creation date are kept out of the XML, so a package read back from a
        /// file has them at their defaults (0, null, DateTime.MinValue) until the caller sets them.
        /// </summary>
        [XmlIgnore]
        public int IdPackage { get; set; }

        [XmlIgnore]
        public string NomeFile { get; set; }

        [XmlIgnore]
        public DateTime DataCreazione { get; set; }

        public string Procedura { get; set; }

        public int AnnoCampagna { get; set; }

        public string TipoCampagna { get; set; }

        public string Versione { get; set; }

        public AnagraficaFornitore Fornitore { get; set; }

        /// <summary>
        /// Each list is typed to the base class, and its XmlArrayItem names the element written for
        /// items of the given derived type, so an ICLAV held in DichICLAV is written as an ICLAV
        /// element inside DichICLAV.
        /// </summary>
        [XmlArrayItem("ACC_AS_PS", typeof(ACC_AS_PS))]
        public List<BaseDichiarazione> DichACC_AS_PS { get; set; }

        [XmlArrayItem("ICLAV", typeof(ICLAV))]
        public List<BaseDichiarazione> DichICLAV { get; set; }

        [XmlArrayItem("ICRIC_Accompagnamento", typeof(ICRIC_Accompagnamento))]
        public List<BaseDichiarazione> DichICRICAccompagnamento { get; set; }

        [XmlArrayItem("ICRIC_Frequenza", typeof(ICRIC_Frequenza))]
        public List<BaseDichiarazione> DichICRICFrequenza { get; set; }
    }

    /// <summary>
    /// File di pacchetto da validare, riga della griglia di ValidaPacchetto.
    /// </summary>
    public class PackageToValidate : BaseModel
    {
        private bool _isSelected;
        private ModelEnum.VALIDATION_STATE _state;
        private string _packageOutcome;
        private string _packageErrorFile;

        public PackageToValidate(string packageName, string packagePath, bool isSelected)
        {
            PackageName = packageName;
            PackagePath = packagePath;
            // The field is set directly, so building a row raises no change notification.
            _isSelected = isSelected;
        }

        public string PackageName { get; set; }

        public string PackagePath { get; set; }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public ModelEnum.VALIDATION_STATE State
        {
            get { return _state; }
            set
            {
                _state = value;
                NotifyPropertyChanged("State");
            }
        }

        public string PackageOutcome
        {
            get { return _packageOutcome; }
            set
            {
                _packageOutcome = value;
                NotifyPropertyChanged("PackageOutcome");
            }
        }

        public string PackageErrorFile
        {
            get { return _packageErrorFile; }
            set
            {
                _packageErrorFile = value;
                NotifyPropertyChanged("PackageErrorFile");
            }
        }
    }
}
