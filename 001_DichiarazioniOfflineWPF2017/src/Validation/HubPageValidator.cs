/*
 * Validator for the hub page view model that reports nothing: Validate ignores its parameter list
 * and returns null rather than an empty sequence, so callers get null back.
 */
using DichiarazioniOfflineWPF2017.Validation;
using DichiarazioniOfflineWPF2017.ViewModels;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using DichiarazioniOfflineWPF2017.BL;
using DichiarazioniOfflineWPF2017.Helpers;
using System.Reflection;




namespace DichiarazioniOfflineWPF2017.Validation
{
  public class HubPageValidator: ValidationHelper<HubPageViewModel>
  {
    public HubPageValidator(HubPageViewModel target ): base(target)
    {
      // The trace monitor is created and disposed around an empty body, so the constructor adds
      // nothing beyond what the base constructor does with the target.
      using(var tm = new TraceMonitor(MethodBase.GetCurrentMethod()))
      {
      }
    }

   
    


    #region IValidationHelper Members
    public override IEnumerable<ValidationError> Validate(List<string> pars)
    {
      return null;
    }

    
    #endregion
  }
}
