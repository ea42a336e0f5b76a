// Stand-in for the maker's Axis.UI MVVM library: a rule a view model checks a property value with;
// the message tells why the last value failed.
namespace Axis.UI.Mvvm.Validation
{
    public interface IValidationRule
    {
        string ErrorMessage { get; }

        bool Validate(object value);
    }
}
