using DichiarazioniOfflineWPF2017.Base;
using DichiarazioniOfflineWPF2017.Mediators;

namespace DichiarazioniOfflineWPF2017.ViewModels
{
    /// <summary>
    /// The XML of a package, read only: as XmlSerializer writes it and as the XSLT transforms it
    /// into the transmission format.
    /// </summary>
    public class ViewXMLViewModel : BaseDataScreen<string>, IDialogViewModel
    {
        #region Fields

        private string _XmlSerializzato = string.Empty;

        private string _XmlTrasformato = string.Empty;

        #endregion

        #region Public Properties

        public override string Titolo
        {
            get { return "VISUALIZZA XML"; }
        }

        /// <summary>
        /// The package as serialized from the model.
        /// </summary>
        public string XmlSerializzato
        {
            get { return _XmlSerializzato; }
            set
            {
                _XmlSerializzato = value ?? string.Empty;
                NotifyPropertyChanged("XmlSerializzato");
            }
        }

        /// <summary>
        /// The package after the XSLT: the text that is validated against the schema and written
        /// to the package file.
        /// </summary>
        public string XmlTrasformato
        {
            get { return _XmlTrasformato; }
            set
            {
                _XmlTrasformato = value ?? string.Empty;
                NotifyPropertyChanged("XmlTrasformato");
            }
        }

        #endregion

    }
}
