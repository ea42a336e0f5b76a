/*
 * Sets process-wide HTTP connection defaults through the static ServicePointManager, affecting
 * later outgoing requests.
 */
using System.Net;

namespace Common.Net
{
  public class ServicePointConfigurator : IServicePointConfigurator
  {
    public void ConfigureServicePoint()
    {
      ServicePointManager.DefaultConnectionLimit = 100;
      ServicePointManager.Expect100Continue = false;
    }
  }
}
