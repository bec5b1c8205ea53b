/*
 * Pairs a TraceType with a message text. Instances come only from the static Trace factory, and
 * MessageType turns the type into a display word through a fixed table, such as "Error" for
 * TraceType.ERROR.
 */
using System.Collections.Generic;

namespace Exchange.Mailbox.Backup
{
    public enum TraceType
    {
        INFO, ERROR, DEBUG
    }

    public class DebugMessage
    {
        public static DebugMessage Trace(TraceType tp, string msg)
        {
            return new DebugMessage(tp, msg);
        }

        private DebugMessage(TraceType tp, string msg)
        {
            m_Type = tp;
            m_Message = msg;
        }
        private TraceType m_Type;
        private string m_Message;

        /// <summary>
        /// Has an entry for all three TraceType values, so the lookup in MessageType cannot miss.
        /// </summary>
        static Dictionary<TraceType, string> m_TraceTypeText = new Dictionary<TraceType, string>() { { TraceType.INFO, "Information" }, { TraceType.ERROR, "Error" }, { TraceType.DEBUG, "Debug" }};

        public string MessageType
        {
            get { return m_TraceTypeText[m_Type]; }
        }
        public string Message
        {
            get { return m_Message; }
        }
    }
}
