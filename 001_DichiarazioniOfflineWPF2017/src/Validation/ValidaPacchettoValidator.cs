/*
 * Supplies the validator that ValidaPacchettoViewModel.GetValidator returns for itself. It keeps
 * the target through the base constructor, and its Validate returns null for any pars list.
 */
using System.Collections.Generic;
using DichiarazioniOfflineWPF2017.Model;
using DichiarazioniOfflineWPF2017.ViewModels;

namespace DichiarazioniOfflineWPF2017.Validation
{
    public class ValidaPacchettoValidator : ValidationHelper<ValidaPacchettoViewModel>
    {
        public ValidaPacchettoValidator(ValidaPacchettoViewModel target)
            : base(target)
        {
        }

        public override IEnumerable<ValidationError> Validate(List<string> pars)
        {
            return null;
        }
    }
}
