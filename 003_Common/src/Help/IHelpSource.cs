namespace Common.Help
{
    /// <summary>
    /// Interface that defines a class as a source of help.
    /// </summary>
    public interface IHelpSource
    {
        /// <summary>
        /// Gets the id of the help document.
        /// </summary>
        HelpId HelpId { get; }
    }
}
