using Axis.UI.Mvvm;
using CameraCompanion.LogIn;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.LogIn {
    internal interface ILogInService {
        /// <summary>
        /// Logs in to the current site; savePassword keeps the password for later runs.
        /// </summary>
        Task<LogInResult> LogInAsync(string password, bool savePassword, CancellationToken ct);
        /// <summary>
        /// Logs in to the current cloud site with the site password already kept.
        /// </summary>
        Task<LogInResult> LogInConnectAsync(CancellationToken ct);
    }
}
