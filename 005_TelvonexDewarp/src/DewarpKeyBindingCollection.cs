using System.Collections.ObjectModel;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// <see cref="DewarpKeyBinding"/> object collection used by subclasses of <see cref="DewarpBehavior"/>.
    /// </summary>    
    public class DewarpKeyBindingCollection : Collection<DewarpKeyBinding>
    {
    }
}
