namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// The way the wizard moved onto a page.
    /// </summary>
    internal enum WizardDirection
    {
        Next,
        Backwards
    }
}
