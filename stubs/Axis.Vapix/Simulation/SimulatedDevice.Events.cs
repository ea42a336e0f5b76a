// Stand-in for the maker's Axis.Vapix device API: the events a simulated device sends when its state changes
// (ONVIF metadata documents, which the streaming stand-in hands to the device's open metadata streams): its outputs
// (relays, driven by port.cgi) and, on a door station, the call state (a visitor rings, a talk answers, hanging up).
namespace Axis.Vapix.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Security;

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

        /// <summary>Announces an event with one source item and one data item.</summary>
        public void SendEvent(string topic, string sourceName, string sourceValue, string dataName, string dataValue)
        {
            var source = sourceName == null ? string.Empty : $"<tt:SimpleItem Name=\"{Escape(sourceName)}\" Value=\"{Escape(sourceValue)}\"/>";
            var document = "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\" " +
                           "xmlns:tns1=\"http://www.onvif.org/ver10/topics\" xmlns:tnsaxis=\"http://www.axis.com/2009/event/topics\"><tt:Event><wsnt:NotificationMessage>" +
                           $"<wsnt:Topic Dialect=\"http://docs.oasis-open.org/wsn/t-1/TopicExpression/Simple\">{Escape(topic)}</wsnt:Topic><wsnt:Message>" +
                           $"<tt:Message UtcTime=\"{UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)}\" PropertyOperation=\"Changed\">" +
                           $"<tt:Source>{source}</tt:Source><tt:Key></tt:Key><tt:Data><tt:SimpleItem Name=\"{Escape(dataName)}\" Value=\"{Escape(dataValue)}\"/></tt:Data>" +
                           "</tt:Message></wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>";
            EventSent?.Invoke(this, document);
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
