/*
 * Declares parsing of a parameter tree into T for a video source, with the parameter paths to
 * fetch listed per video source.
 */
using System.Collections.Generic;
using Axis.Vapix.Param.ParameterDefinitions;

namespace CameraCompanion.Configuration.Caching
{
    public interface ICameraParameterTreeParser<out T>
    {
        IReadOnlyList<string> GetParameterPaths(uint videoSourceIndex);

        T ParseValue(ParameterTree parameterTree, uint videoSourceIndex);
    }
}
