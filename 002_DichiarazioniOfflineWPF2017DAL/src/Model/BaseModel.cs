using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace DichiarazioniOfflineWPF2017.Model
{
    /// <summary>
    /// Radice di tutte le entità: stato di modifica, notifica delle proprietà e validazione tramite DataAnnotations.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged, IValidatableObject
    {
        private bool _validating;

        public event PropertyChangedEventHandler PropertyChanged;

        [XmlIgnore]
        public bool IsNew { get; set; }

        [XmlIgnore]
        public bool IsModified { get; set; }

        public void ClearState()
        {
            IsNew = false;
            IsModified = false;
        }

        /// <summary>
        /// Applica gli attributi [Required]/[StringLength] dell'oggetto; il contesto passato (anche null) non è usato.
        /// </summary>
        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();
            // TryValidateObject richiama IValidatableObject.Validate: il flag evita la ricorsione.
            if (_validating)
                return results;
            _validating = true;
            try
            {
                Validator.TryValidateObject(this, new ValidationContext(this), results, true);
            }
            finally
            {
                _validating = false;
            }
            return results;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
