using System;
using System.Threading;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.Cameras;
using JetBrains.Annotations;

namespace CameraCompanion.LiveView.Joystick.Private
{
    /// <summary>
    /// Converts the joystick movement for x, y and z axis into Pan Tilt Zoom (PTZ) movement
    /// and the preset buttons pressed into PTZ presets, and sends them to the selected camera.
    /// </summary>
    [SingleInstance]
    internal class CameraJoystickService : ICameraJoystickService, IAutoStartedPlugin
    {
        /// <summary>
        /// Buttons 0 to 3 go to the camera as preset indexes; only buttons 4 and up are passed on
        /// through JoystickButtonDown.
        /// </summary>
        private const int PresetButtons = 4;
        /// <summary>
        /// Raw axis values are divided by this to get PTZ speeds, for example 57 becomes 5 and -57
        /// becomes -5.
        /// </summary>
        private const int JoystickMovementDivider = 10;

        [NotNull]
        [ItemNotNull]
        private readonly JoystickDevice.IJoystick joystick;
        [NotNull]
        private readonly ICameraPtzMoveSender cameraPtzMoveSender;
        [NotNull]
        private readonly ICameraPtzPresetSender cameraPtzPresetSender;

        private CancellationTokenSource cancellationTokenSource;
        private IItemWaiter<CameraMovement> movements;
        private ItemWaiter<int> ptzPresetIndexCollection;

        public CameraJoystickService(
            [NotNull] JoystickDevice.IJoystick joystick,
            [NotNull] ICameraPtzMoveSender cameraPtzMoveSender,
            [NotNull] ICameraPtzPresetSender cameraPtzPresetSender)
        {
            this.joystick = joystick;
            this.cameraPtzMoveSender = cameraPtzMoveSender;
            this.cameraPtzPresetSender = cameraPtzPresetSender;

            // The handlers are attached once here, and events are delivered only after Start
            // begins monitoring.
            joystick.JoystickButtonDown += OnJoystickButtonDown;
            joystick.JoystickMove += OnJoystickMove;
        }

        /// <summary>
        /// Notifies of joystick button down.
        /// </summary>
        [CanBeNull]
        public event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        /// <summary>
        /// Sets the camera that receives the joystick movements and presets.
        /// </summary>
        /// <param name="camera">
        /// The camera to control, or null to stop sending.</param>
        public void SetCamera([CanBeNull] Camera camera)
        {
            // The previous camera's senders are cancelled first so at most one camera receives
            // movements at a time.
            DeactivateJoystickSetCamera();

            if (camera != null)
            {
                Log.Debug("Start sending movement and presets to camera: {0}", camera);
                // Each camera gets a new token and new queues, so items queued for the previous
                // camera are never sent to this one.
                cancellationTokenSource = new CancellationTokenSource();
                movements = new ItemWaiter<CameraMovement>(cancellationTokenSource.Token);
                ptzPresetIndexCollection = new ItemWaiter<int>(cancellationTokenSource.Token);
                // Both senders are started without being awaited; they run until the token is
                // cancelled, and errors are logged inside them.
                cameraPtzMoveSender.StartSendingCameraMovementsAsync(camera, movements, cancellationTokenSource.Token);
                cameraPtzPresetSender.StartSendingGotoPresetAsync(camera, ptzPresetIndexCollection, cancellationTokenSource.Token);
            }
        }

        public void DeactivateJoystickSetCamera()
        {
            // Cancelling stops the sender loops but leaves the queues in place, so events after
            // this still add items that nobody takes.
            if (cancellationTokenSource != null)
            {
                Log.Debug("Cancel sending movement and presets to camera.");
                cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Start joystick monitoring
        /// </summary>
        public void Start()
        {
            Log.Info("Starting joystick monitoring");
            joystick.StartMonitoring();
        }

        /// <summary>
        /// Stops monitoring the joystick and stops sending to the camera.
        /// </summary>
        public void Dispose()
        {
            Log.Info("Stopping joystick monitoring");
            DeactivateJoystickSetCamera();
            joystick?.StopMonitoring();
            // The token source is disposed only here; the sources replaced in SetCamera are
            // cancelled but not disposed.
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = null;
        }

        /// <summary>
        /// Called when [joystick move]. Converts the axis values to PTZ speeds and queues the movement.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="joystickMoveEventArgs">
        /// Event args including the joystick movement for x, y and z axis. 
        /// </param>
        private void OnJoystickMove(object sender, JoystickMoveEventArgs joystickMoveEventArgs)
        {
            int panSpeed = CalcuclateJoystickMovement(joystickMoveEventArgs.X);
            int tiltSpeed = CalcuclateJoystickMovement(joystickMoveEventArgs.Y);
            int zoomSpeed = CalcuclateJoystickMovement(joystickMoveEventArgs.Z);
            // Movements are dropped while no camera has ever been set.
            movements?.Add(new CameraMovement(panSpeed, tiltSpeed, zoomSpeed));
            Log.Debug("Added joystick movement in event. X: {0} Y: {1} Z: {2}", panSpeed, tiltSpeed, zoomSpeed);
        }

        /// <summary>
        /// Called when [joystick button down].
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">
        /// Event args including the button index.
        /// </param>
        private void OnJoystickButtonDown(object sender, JoystickButtonDownEventArgs e)
        {
            // Preset buttons are consumed here and never raised to subscribers, so the two
            // branches are exclusive.
            if (e.ButtonIndex < PresetButtons)
            {
                ptzPresetIndexCollection?.Add(e.ButtonIndex);
                Log.Debug("Added joystick button in event. ButtonIndex: {0}", e.ButtonIndex);
            }

            if (JoystickButtonDown != null && e.ButtonIndex >= PresetButtons)
            {
                JoystickButtonDown(sender, e);
            }
        }

        /// <summary>
        /// Calculates the joystick movements.
        /// </summary>
        /// 
        /// <param name="joystickMovement">joystick movement for x, y or z axis.</param>
        /// 
        /// <returns>
        /// the calculated joystick movement.
        /// </returns>
        private static int CalcuclateJoystickMovement(int joystickMovement)
        {
            // Integer division truncates toward zero, so raw values from -9 to 9 all become a
            // speed of 0.
            return joystickMovement / JoystickMovementDivider;
        }
    }
}
