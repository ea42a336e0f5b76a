/*
 * Declares one operation for applying process-wide service point settings.
 */
namespace Common.Net
{
  public interface IServicePointConfigurator
  {
    void ConfigureServicePoint();
  }
}
