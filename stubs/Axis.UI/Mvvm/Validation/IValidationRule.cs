// Stand-in for the maker's Axis.UI MVVM library: a rule a view model property value must pass.
namespace Axis.UI.Mvvm.Validation
{
    public interface IValidationRule
    {
        string ErrorMessage { get; }

        bool Validate(object value);
    }
}
