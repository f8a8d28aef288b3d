using System;

namespace Wyrm
{
    public class GUI
    {
        private bool m_debug = false;
        public bool Debug
        {
            get { return m_debug; }
            set { m_debug = value; }
        }
        private bool m_log = false;
        public bool Log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        public GUI(bool debug, bool log)
        {
            m_debug = debug;
            m_log = log;
        }

        public void Message(string text)
        {
            Console.WriteLine(text);
        }

        public void Error(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Writes nothing unless Debug is on. With Log off, the text goes to the console with no
        /// newline added. With Log on, text under 5 characters still goes to the console and text
        /// of 5 characters or more goes to the log.
        /// </summary>
        public void DebugMsg(string text)
        {
            if (m_debug && !m_log) {
                Console.Write(text);
            }		else if (m_debug && text.Length < 5) {
                Console.Write(text);
            }		else if (m_debug && m_log && text.Length >= 5) {
                Wyrm.logWriter.LogMessage(text);
            }
        }
    }
}
