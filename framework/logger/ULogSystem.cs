/*
 * Creates named logs bound to this system and writes each entry as one text line to every
 * System.Diagnostics.Trace listener, nested exceptions included.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace logger
{
    /// <summary>
    /// Système de journalisation : crée les journaux et écrit leurs entrées sur les écouteurs de System.Diagnostics.Trace
    /// (fichier, console, ... déclarés dans la configuration de l'application)
    /// </summary>
    public class ULogSystem
    {
        /// <summary>
        /// Equals the number of LogLevel values, 0 to 5.
        /// </summary>
        internal const int _LogLevelNumber = 6;

        internal bool _DebugMode;

        /// <summary>
        /// Process id followed by a dash, computed once per instance.
        /// </summary>
        public readonly string SystemCtxId = Process.GetCurrentProcess().Id + "-";

        public int NUR { get; set; }

        public ULog CreateLog(string logName)
        {
            return new ULog(this, logName);
        }

        internal void RecordLogEntry(LogLevel level, ULog log, string text, Exception ex)
        {
            var line = new StringBuilder();
            // Line layout: local timestamp to the millisecond, level name in brackets, log name,
            // the user in parentheses when set, context id, then the text.
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(" [").Append(level).Append("] ").Append(log._LogName);
            if (log._User != null)
                line.Append(" (").Append(log._User).Append(')');
            line.Append(" ").Append(log._CtxLogId).Append(" : ").Append(text);
            if (ex != null)
            {
                // The exception starts on its own line only when there is text before it.
                if (text != null)
                    line.AppendLine();
                FormatException(line, ex);
            }
            Trace.WriteLine(line.ToString());
        }

        public void FormatException(StringBuilder sb, Exception ex)
        {
            // Walks the InnerException chain from outer to inner, prefixing each inner one with
            // "---> "; a stack trace is added only when present.
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e != ex)
                    sb.AppendLine().Append("---> ");
                sb.Append(e.GetType().FullName).Append(" : ").Append(e.Message);
                if (e.StackTrace != null)
                    sb.AppendLine().Append(e.StackTrace);
            }
        }
    }
}
