/*
 * Validates one camera asynchronously and returns a ValidationResult.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Validators.Private
{
    internal interface IConfigurationValidatorPlugin
    {
        Task<ValidationResult> ValidateAsync(Camera camera);
    }
}
