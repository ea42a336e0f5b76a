/*
 * A log4net filter that accepts every logging event it receives, whatever its content.
 */
using Axis.Core.Logging;

namespace Common.Logging
{
    internal class OnlyOnReleaseBuildFilter : log4net.Filter.FilterSkeleton
    {
        public override log4net.Filter.FilterDecision Decide(log4net.Core.LoggingEvent loggingEvent)
        {
            return log4net.Filter.FilterDecision.Accept;
        }
    }
}
