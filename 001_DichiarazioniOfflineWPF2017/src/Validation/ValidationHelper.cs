/*
 * Base class for validators that hold a target model and report ValidationErrors. The model is set
 * once by the constructor, because the setter is private, and subclasses implement Validate.
 */
using System.Collections.Generic;

namespace DichiarazioniOfflineWPF2017.Validation
{
  public abstract class ValidationHelper<TModel> : IValidator
  {
    private TModel _Model;    
    public TModel Model
    {
      get { return _Model; }
      private set { _Model = value; }
    }

    public ValidationHelper(TModel model)
    {
      this.Model = model;
    }

    public abstract IEnumerable<ValidationError> Validate(System.Collections.Generic.List<string> pars);
  }
}
