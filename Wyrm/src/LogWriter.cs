/*
 * Appends messages to errorlog.txt, opened once per instance under a timestamped separator line;
 * Close flushes buffered text to the file.
 */
using System;
using System.IO;

namespace Wyrm
{
    public class LogWriter
    {
        private TextWriter writer;

        public LogWriter()
        {
            writer = new FileInfo("errorlog.txt").AppendText();
            writer.WriteLine(" -------------------- " + DateTime.Now + " -------------------- ");
        }

        public void LogMessage(string text)
        {
            // Two newlines leave a blank line between messages.
            writer.Write(text + "\n\n");
        }

        public void Close()
        {
            writer.Close();
        }
    }
}
