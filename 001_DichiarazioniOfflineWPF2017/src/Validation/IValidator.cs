/*
 * Contract of a validator: from a list of parameters it returns the errors found.
 */
using System.Collections.Generic;

namespace DichiarazioniOfflineWPF2017.Validation
{
    public interface IValidator
    {
        IEnumerable<ValidationError> Validate(List<string> pars);
    }
}
