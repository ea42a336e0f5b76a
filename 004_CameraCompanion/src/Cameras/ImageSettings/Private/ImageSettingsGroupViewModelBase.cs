/*
 * Base class for image settings group view models. The constructor parses the group's settings of
 * type T from the camera's parameter tree through the given parser. A parse failure is logged and
 * recorded instead of thrown, which makes IsSupported false and leaves ImageSettings at its
 * default value.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.ImageSettings.Private.Groups;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal abstract class ImageSettingsGroupViewModelBase<T> : ViewModelBase, IImageSettingsGroupViewModel
    {
        protected ImageSettingsGroupViewModelBase(ImageSettingsGroupParameters groupParameters, IImageSettingsGroupParser<T> parser)
        {
            Parameter.RequiresNotNull(groupParameters);
            Parameter.RequiresNotNull(parser);
            // Only ImageSettingsParseException is caught; other exceptions from the parser
            // propagate out of the constructor.
            try
            {
                ImageSettings = parser.Parse(
                    groupParameters.ParameterTree,
                    groupParameters.ImageIndex,
                    groupParameters.ImageSourceIndex,
                    groupParameters.GroupInfoCache);
            }
            catch (ImageSettingsParseException)
            {
                Log.Warn($"Failed to parse {typeof(T)}");
                ParseError = true;
            }
        }

        /// <summary>
        /// A parse error makes the group unsupported without consulting SupportHelper; derived
        /// classes may override this.
        /// </summary>
        public virtual bool IsSupported
            => !ParseError && SupportHelper.IsSupported(this);

        public abstract string Name { get; }

        public abstract ImageSettingsGroup ImageSettingsGroup { get; }

        protected T ImageSettings { get; }

        protected bool ParseError { get; }
    }
}
