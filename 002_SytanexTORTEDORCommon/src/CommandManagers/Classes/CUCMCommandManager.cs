using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sytanex.TORTEDOR.JavaProxy;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.CommandManagers.Classes
{
    /// <summary>
    /// The call-control commands, sent to the JTAPI helper through JTAPIProcessor. A line is named
    /// by its device (MAC), number and partition; a call by its id. The helper knows a call by its
    /// id, so the numbers some callers pass along are not sent.
    /// </summary>
    public static class CUCMCommandManager
    {
        public static void MakeCall(string mac, string lineNumber, string destination, Partition partition)
        {
            Send("MAKECALL", mac, lineNumber, NameOf(partition), destination);
        }

        public static void AnswerCall(string mac, string lineNumber, string number, int callId, string partitionName)
        {
            Send("ANSWER", mac, lineNumber, partitionName, Id(callId));
        }

        public static void EndCall(string mac, string lineNumber, string number, int callId, Partition partition)
        {
            Send("END", mac, lineNumber, NameOf(partition), Id(callId));
        }

        /// <summary>
        /// Puts the call on hold (hold true) or takes it back (hold false).
        /// </summary>
        public static void HoldUnholdCall(string mac, string lineNumber, string number, int callId, string partitionName, bool hold)
        {
            Send(hold ? "HOLD" : "RESUME", mac, lineNumber, partitionName, Id(callId));
        }

        /// <summary>
        /// Blind transfer of the call to destination.
        /// </summary>
        public static void TransferCall(string mac, string lineNumber, string callNumber, string destination, int callId, Partition partition)
        {
            Send("TRANSFER", mac, lineNumber, NameOf(partition), Id(callId), destination);
        }

        /// <summary>
        /// Connects the other parties of two calls of the line with each other; the line leaves both.
        /// </summary>
        public static void DirectTransferCall(string mac, string lineNumber, int callId, int otherCallId, Partition partition)
        {
            Send("DIRECTTRANSFER", mac, lineNumber, NameOf(partition), Id(callId), Id(otherCallId));
        }

        /// <summary>
        /// Sends a key tone into the call.
        /// </summary>
        public static void SendKey(char digit, string mac, string lineNumber, int callId, string partitionName)
        {
            Send("DTMF", mac, lineNumber, partitionName, Id(callId), digit.ToString());
        }

        /// <summary>
        /// Shows a text on the display of the phone mac.
        /// </summary>
        public static void SendText(string text, string title, string mac, string partitionName)
        {
            Send("TEXT", mac, partitionName, title, text);
        }

        internal static void MonitorLine(string mac, string lineNumber, string partitionName)
        {
            Send("MONITOR", mac, lineNumber, partitionName);
        }

        internal static void StopMonitoringLine(string mac, string lineNumber, string partitionName)
        {
            Send("UNMONITOR", mac, lineNumber, partitionName);
        }

        internal static void ParkCall(string mac, string lineNumber, string partitionName, int callId)
        {
            Send("PARK", mac, lineNumber, partitionName, Id(callId));
        }

        /// <summary>
        /// Takes the call parked on parkNumber onto the line.
        /// </summary>
        internal static void UnparkCall(string mac, string lineNumber, string partitionName, string parkNumber)
        {
            Send("UNPARK", mac, lineNumber, partitionName, parkNumber);
        }

        /// <summary>
        /// Sends the call parked on parkNumber back to the line that parked it.
        /// </summary>
        internal static void RevertCall(string parkNumber)
        {
            Send("REVERT", parkNumber);
        }

        /// <summary>
        /// Holds the call and calls destination from the line; CompleteConsult or CancelConsult ends it.
        /// </summary>
        internal static void ConsultCall(string mac, string lineNumber, string partitionName, int callId, string destination)
        {
            Send("CONSULT", mac, lineNumber, partitionName, Id(callId), destination);
        }

        /// <summary>
        /// Transfers the call to the consulted party, or (conference) joins them all.
        /// </summary>
        internal static void CompleteConsult(string mac, string lineNumber, string partitionName, int callId, bool conference)
        {
            Send("COMPLETE", mac, lineNumber, partitionName, Id(callId), conference ? "CONFERENCE" : "TRANSFER");
        }

        internal static void CancelConsult(string mac, string lineNumber, string partitionName, int callId)
        {
            Send("CANCELCONSULT", mac, lineNumber, partitionName, Id(callId));
        }

        /// <summary>
        /// Conferences the other calls of the line into the call.
        /// </summary>
        internal static void JoinCalls(string mac, string lineNumber, string partitionName, int callId, IEnumerable<int> otherCallIds)
        {
            Send(new[] { "JOIN", mac, lineNumber, partitionName, Id(callId) }.Concat(otherCallIds.Select(Id)).ToArray());
        }

        /// <summary>
        /// Has the helper report whether the number is busy, now and on every change.
        /// </summary>
        internal static void WatchNumber(string number)
        {
            Send("WATCH", number);
        }

        internal static void UnwatchNumber(string number)
        {
            Send("UNWATCH", number);
        }

        /// <summary>
        /// Asks the helper where the calls of the number are forwarded.
        /// </summary>
        internal static void AskCallForward(string number)
        {
            Send("FORWARDSTATE", number);
        }

        private static void Send(params string[] fields)
        {
            JTAPIProcessor.Instance.Send(fields);
        }

        private static string NameOf(Partition partition)
        {
            return partition?.Name ?? string.Empty;
        }

        private static string Id(int callId)
        {
            return callId.ToString(CultureInfo.InvariantCulture);
        }
    }
}
