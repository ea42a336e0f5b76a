// Stand-in for the maker's telemetry library: instead of sending to the telemetry service, items are
// stamped with the context's ids and kept in a buffer that Flush appends to a local JSON-lines file
// (%LOCALAPPDATA%\Telemetry\telemetry.log). Nothing is recorded while disabled.
namespace Telvonex.Telemetry
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Axis.Core.Logging;

    public class TelemetryInstance : ITelemetryInstance
    {
        private readonly ITelemetryContext context;
        private readonly List<TelemetryItem> buffer = new List<TelemetryItem>();
        private readonly object sync = new object();
        private bool enabled = true;

        public TelemetryInstance(ITelemetryContext context)
        {
            this.context = context;
            FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Telemetry", "telemetry.log");
        }

        public string FilePath { get; set; }

        public bool IsEnabled => enabled;

        /// <summary>Items recorded and not yet flushed.</summary>
        public IReadOnlyList<TelemetryItem> PendingItems
        {
            get { lock (sync) return buffer.ToList(); }
        }

        public void Event(string category, string label, IDictionary<string, string> properties) =>
            Record(new TelemetryItem { Category = category, Label = label }, properties);

        public void Exception(string category, Exception exception, bool isFatal, IDictionary<string, string> properties) =>
            Record(new TelemetryItem { Category = category, Label = exception?.GetType().Name, Exception = exception, IsFatal = isFatal }, properties);

        public void Flush()
        {
            List<TelemetryItem> items;
            lock (sync)
            {
                items = buffer.ToList();
                buffer.Clear();
            }

            if (items.Count == 0)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllLines(FilePath, items.Select(ToJson), Encoding.UTF8);
            }
            catch (IOException e)
            {
                Log.Warn("Telemetry could not be written: {0}", e.Message);
            }
        }

        /// <summary>The "temporary" flag of the maker's API only tells whether the choice is kept; here
        /// both are kept for the life of the instance.</summary>
        public void Enable(bool temporary) => enabled = true;

        public void Disable(bool temporary)
        {
            enabled = false;
            lock (sync)
            {
                buffer.Clear();
            }
        }

        private void Record(TelemetryItem item, IDictionary<string, string> properties)
        {
            if (!enabled)
            {
                return;
            }

            item.Time = DateTime.UtcNow;
            item.Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            item.Properties["SessionId"] = context.SessionId;
            item.Properties["UserId"] = context.UserId;
            item.Properties["TrackId"] = context.TrackId;
            item.Properties["ProductVersion"] = context.ProductVersion;
            item.Properties["OperatingSystem"] = context.OperatingSystem;
            if (context.CustomProperties != null)
            {
                foreach (var pair in context.CustomProperties)
                {
                    item.Properties[pair.Key] = pair.Value;
                }
            }

            if (context.GetCustomExtendedTelemetryProcessor()?.Any(processor => !processor.Process(item)) == true)
            {
                return;
            }

            lock (sync)
            {
                buffer.Add(item);
            }
        }

        private static string ToJson(TelemetryItem item)
        {
            var fields = new Dictionary<string, string>
            {
                ["time"] = item.Time.ToString("o"),
                ["category"] = item.Category,
                ["label"] = item.Label,
                ["fatal"] = item.Exception == null ? null : item.IsFatal.ToString(),
                ["exception"] = item.Exception?.ToString(),
            };
            foreach (var pair in item.Properties)
            {
                fields[pair.Key] = pair.Value;
            }

            return "{" + string.Join(",", fields.Where(f => f.Value != null).Select(f => Quote(f.Key) + ":" + Quote(f.Value))) + "}";
        }

        private static string Quote(string text)
        {
            var builder = new StringBuilder("\"");
            foreach (var c in text)
            {
                if (c == '"' || c == '\\')
                {
                    builder.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    builder.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.Append('"').ToString();
        }
    }
}
