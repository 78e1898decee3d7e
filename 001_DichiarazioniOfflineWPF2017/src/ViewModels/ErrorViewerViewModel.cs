/*
 * Holds a list of validation errors for a dialog and raises change notifications when the list or
 * the pinned flag is set. It also exposes the errors grouped by field name for binding, and its
 * dialog title is fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.Base;
using System.ComponentModel;
using DichiarazioniOfflineWPF2017.Helpers;
using System.Windows.Input;
using DichiarazioniOfflineWPF2017.Mediators;



namespace DichiarazioniOfflineWPF2017.ViewModels
{
  public class ErrorViewerViewModel : BaseDataScreen<IEnumerable<ValidationError>>, INotifyPropertyChanged, IDialogViewModel
  {
      private IEnumerable<ValidationError> _Errors;
      private bool _IsPinned = false;

    public ErrorViewerViewModel()
    {
    
    }
    public IEnumerable<ValidationError> Errors 
    { 
      get { return this._Errors; } 
      set 
      {
        this._Errors = value;
        this.NotifyPropertyChanged("Errors");
      } 
    }

    public Object GroupedErrors 
    { 
      // Each read builds a new query of anonymous objects with Key and Errori, so Errors must be
      // set first because a null list throws on GroupBy. For example, errors on fields A, A and B
      // give two groups: A with two items and B with one.
      get { return Errors.GroupBy(x=> new { x.FieldName }).Select(pg => new { Key = pg.Key, Errori = pg} );} 
    }

    public bool IsPinned 
    { 

      get { return this._IsPinned; } 
      set 
      {

        this._IsPinned = value;
        this.NotifyPropertyChanged("IsPinned");

      } 
    }
    #region IDialogViewModel Members
    public override string Titolo
    {
      get { return "ESITO VALIDAZIONE"; }
    }
    #endregion
  }
}
