// Stand-in for the maker's Axis.Vapix device API: the events a simulated device sends when its state changes
// (ONVIF metadata documents, which the streaming stand-in hands to the device's open metadata streams): its outputs
// (relays, driven by port.cgi) and, on a door station, the call state (a visitor rings, a talk answers, hanging up). A
// stream that opens first gets the initial state of those not at rest (PropertyOperation="Initialized").
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security;
    using Axis.Vapix.ActionRules;

    public partial class SimulatedDevice
    {
        private readonly HashSet<int> activeOutputs = new HashSet<int>();

        /// <summary>Raised with the device and the event document of each state change it announces.</summary>
        public static event Action<SimulatedDevice, string> EventSent;

        /// <summary>Idle, Calling (a visitor rang) or Active (answered).</summary>
        private string callState = "Idle";

        /// <summary>Sets an output port (from 1) and announces the relay's new state when it changed.</summary>
        public void SetOutput(int port, bool active)
        {
            lock (sync)
            {
                if (!(active ? activeOutputs.Add(port) : activeOutputs.Remove(port)))
                {
                    return;
                }
            }

            SendEvent("tns1:Device/Trigger/Relay", "RelayToken", port.ToString(CultureInfo.InvariantCulture), "LogicalState", active ? "active" : "inactive");
        }

        /// <summary>A visitor presses the door station's call button.</summary>
        public void Ring() => SetCallState("Calling");

        /// <summary>Someone talks to the device: a waiting call is answered.</summary>
        public void Answer()
        {
            if (callState == "Calling")
            {
                SetCallState("Active");
            }
        }

        /// <summary>The talk stops or the visitor leaves: the call ends.</summary>
        public void HangUp() => SetCallState("Idle");

        /// <summary>The initial state of what the device announces and is not at rest: virtual inputs on, relays active, a call not idle.</summary>
        public List<string> InitialEvents()
        {
            var rules = SimulatedActionRules.Of(this);
            List<string> documents;
            lock (rules.Sync)
            {
                documents = rules.VirtualInputs.Where(i => i.Value).Select(i => Document("Initialized", "tns1:Device/tnsaxis:IO/VirtualInput", "port", i.Key.ToString(CultureInfo.InvariantCulture), "active", "1")).ToList();
            }

            lock (sync)
            {
                documents.AddRange(activeOutputs.Select(p => Document("Initialized", "tns1:Device/Trigger/Relay", "RelayToken", p.ToString(CultureInfo.InvariantCulture), "LogicalState", "active")));
                if (callState != "Idle")
                {
                    documents.Add(Document("Initialized", "tnsaxis:Call/State", null, null, "CallState", callState));
                }
            }

            return documents;
        }

        /// <summary>Announces an event with one source item and one data item.</summary>
        public void SendEvent(string topic, string sourceName, string sourceValue, string dataName, string dataValue)
            => EventSent?.Invoke(this, Document("Changed", topic, sourceName, sourceValue, dataName, dataValue));

        private string Document(string operation, string topic, string sourceName, string sourceValue, string dataName, string dataValue)
        {
            var source = sourceName == null ? string.Empty : $"<tt:SimpleItem Name=\"{Escape(sourceName)}\" Value=\"{Escape(sourceValue)}\"/>";
            var document = "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\" " +
                           "xmlns:tns1=\"http://www.onvif.org/ver10/topics\" xmlns:tnsaxis=\"http://www.axis.com/2009/event/topics\"><tt:Event><wsnt:NotificationMessage>" +
                           $"<wsnt:Topic Dialect=\"http://docs.oasis-open.org/wsn/t-1/TopicExpression/Simple\">{Escape(topic)}</wsnt:Topic><wsnt:Message>" +
                           $"<tt:Message UtcTime=\"{UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)}\" PropertyOperation=\"{operation}\">" +
                           $"<tt:Source>{source}</tt:Source><tt:Key></tt:Key><tt:Data><tt:SimpleItem Name=\"{Escape(dataName)}\" Value=\"{Escape(dataValue)}\"/></tt:Data>" +
                           "</tt:Message></wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>";
            return document;
        }

        private void SetCallState(string state)
        {
            lock (sync)
            {
                if (callState == state)
                {
                    return;
                }

                callState = state;
            }

            SendEvent("tnsaxis:Call/State", null, null, "CallState", state);
        }

        private static string Escape(string text) => SecurityElement.Escape(text ?? string.Empty);
    }
}
