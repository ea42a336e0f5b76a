/*
 * Forwards fail-fast requests to ExceptionHandler.FailFast, which logs, reports and terminates.
 */
using System;

namespace Common.ExceptionHandling.Private
{
  internal class FailFastService : IFailFastService
  {
    public void FailFast(string errorMessage, Exception fatalException)
    {
      ExceptionHandler.FailFast(errorMessage, fatalException);
    }
  }
}
