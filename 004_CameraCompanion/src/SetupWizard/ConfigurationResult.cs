/*
 * Holds what the setup wizard pages gather: the cameras added, a site name, the password and
 * whether the default password is kept. The camera list and the password start out empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraCompanion.SetupWizard
{
    internal class ConfigurationResult
    {
        public ConfigurationResult()
        {
            AddedCameras = new List<WizardCamera>();
            Password = string.Empty;
        }
        
        public IList<WizardCamera> AddedCameras { get; }
        public string Password { get; set; }
        public bool IsDefaultPasswordUsed { get; set; }
        public string SiteName { get; set; }

        public bool HasCameras => AddedCameras.Any();
    }
}
