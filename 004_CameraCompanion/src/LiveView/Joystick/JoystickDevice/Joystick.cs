namespace CameraCompanion.LiveView.Joystick.JoystickDevice
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;
    using Axis.Core.Threading;

    /// <summary>
    /// Reads the first joystick through the Windows multimedia joystick API. Axes are reported from
    /// -1000 to 1000, so CameraJoystickService's division by 10 gives PTZ speeds from -100 to 100;
    /// a button is reported once when it goes down. Without a joystick nothing is reported.
    /// </summary>
    [SingleInstance]
    internal class Joystick : IJoystick
    {
        private const int JoystickId = 0;
        private const int ReturnAll = 0xFF;
        private const int AxisCenter = 32767;
        private const int PollMilliseconds = 50;

        private CancellationTokenSource monitoring;

        public event EventHandler<JoystickMoveEventArgs> JoystickMove;

        public event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        public void StartMonitoring()
        {
            StopMonitoring();
            monitoring = new CancellationTokenSource();
            var ct = monitoring.Token;
            LongRunningTask.Run(() => PollAsync(ct)).FailOnFaulted();
        }

        public void StopMonitoring()
        {
            monitoring?.Cancel();
            monitoring = null;
        }

        private async Task PollAsync(CancellationToken ct)
        {
            var last = new JoyInfoEx();
            while (!ct.IsCancellationRequested)
            {
                var info = new JoyInfoEx { Size = Marshal.SizeOf(typeof(JoyInfoEx)), Flags = ReturnAll };
                try
                {
                    if (joyGetPosEx(JoystickId, ref info) != 0)
                    {
                        Log.Info("No joystick attached");
                        return;
                    }
                }
                catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
                {
                    Log.Info("No joystick API on this system: {0}", e.Message);
                    return;
                }

                if (info.X != last.X || info.Y != last.Y || info.Z != last.Z)
                {
                    JoystickMove?.Invoke(this, new JoystickMoveEventArgs(ToMovement(info.X), ToMovement(info.Y), ToMovement(info.Z)));
                }

                for (var button = 0; button < 32; button++)
                {
                    var mask = 1 << button;
                    if ((info.Buttons & mask) != 0 && (last.Buttons & mask) == 0)
                    {
                        JoystickButtonDown?.Invoke(this, new JoystickButtonDownEventArgs(button));
                    }
                }

                last = info;
                await Task.Delay(PollMilliseconds).ConfigureAwait(false);
            }
        }

        private static int ToMovement(int position) => (position - AxisCenter) * 1000 / (AxisCenter + 1);

        [DllImport("winmm.dll")]
        private static extern int joyGetPosEx(int joystickId, ref JoyInfoEx info);

        [StructLayout(LayoutKind.Sequential)]
        private struct JoyInfoEx
        {
            public int Size;
            public int Flags;
            public int X;
            public int Y;
            public int Z;
            public int R;
            public int U;
            public int V;
            public int Buttons;
            public int ButtonNumber;
            public int Pov;
            public int Reserved1;
            public int Reserved2;
        }
    }
}
