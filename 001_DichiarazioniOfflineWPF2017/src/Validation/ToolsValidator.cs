/*
 * Validator for ToolsViewModel. Its Validate returns null and produces no ValidationError for any
 * parameters.
 */
using System.Collections.Generic;
using DichiarazioniOfflineWPF2017.ViewModels;

namespace DichiarazioniOfflineWPF2017.Validation
{
  public class ToolsValidator : ValidationHelper<ToolsViewModel>
  {
    public ToolsValidator(ToolsViewModel target)
      : base(target)
    {
    }

    public override IEnumerable<ValidationError> Validate(List<string> pars)
    {
      return null;
    }
  }
}
