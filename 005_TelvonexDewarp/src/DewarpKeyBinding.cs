using System.Windows.Input;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// A KeyBinding for <see cref="DewarpAction"/>s.
    /// </summary>
    public class DewarpKeyBinding : KeyBinding
    {
        /// <summary>
        /// Gets an <see cref="DewarpAction"/>.
        /// </summary>
        public DewarpAction Action { get; set; }
    }
}
