/*
 * Checks the ULog logger: per-level entry counts and maximum level, nested process tracking
 * through disposable Do scopes, verbatim logging of text containing braces, and NF525 audit
 * entries. Capture records what the logger writes by hooking a listener into the global
 * Trace.Listeners for the duration of one action.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using logger;
using Xunit;

namespace Tests.Logger
{
    public class ULogTests
    {
        /// <summary>Lignes écrites par le système de journalisation pendant l'action</summary>
        static List<string> Capture(Action action)
        {
            var writer = new System.IO.StringWriter();
            var listener = new TextWriterTraceListener(writer);
            // The listener is global, so anything traced during the action is captured too;
            // finally removes it even when the action throws, and flushing before reading makes
            // sure buffered text reaches the writer.
            Trace.Listeners.Add(listener);
            try { action(); }
            finally { Trace.Listeners.Remove(listener); listener.Flush(); }
            // Empty lines are dropped, so the list holds only lines with text.
            return writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        [Fact]
        public void EntriesAreCountedPerLevel()
        {
            var log = ULog.AppLog.OpenLog("Compteur", true);
            log.Info("début");
            // Debug entries are ignored while DebugMode is off, so the count stays at the single
            // Info entry.
            log.Debug("ignoré hors mode debug {0}", 1);
            Assert.False(log.HasErrors || log.HasWarning);
            Assert.Equal(1, log.NbEntries);

            log.Warning("attention {0}", 2);
            Assert.True(log.HasWarning);
            Assert.False(log.HasErrors);
            Assert.Equal(LogLevel.WARN, log.MaxLogLevel);

            // A critical exception counts as an error and raises the maximum level above WARN.
            log.Critical(new InvalidOperationException("panne"));
            Assert.True(log.HasErrors);
            Assert.Equal(LogLevel.CRITICAL, log.MaxLogLevel);

            // Resetting clears the counts entirely, which is why the next debug entry brings the
            // count back to exactly 1.
            log.ResetErrorsCount();
            Assert.False(log.HasEntry);
            log.DebugMode = true;
            log.Debug("compté en mode debug {0}", 3);
            Assert.Equal(1, log.NbEntries);
        }

        [Fact]
        public void DoNestsStepsAndEndsOnDispose()
        {
            var log = ULog.AppLog.OpenLog("PA-Temp", true);
            ULog.LogProcessStack stack;
            using (log.Do("Envoi ({0:F0}ko)", 12.0))
            {
                var inner = log.Do("Article {0}", 7);
                // DoStep sets the step of the innermost open process and leaves its name
                // unchanged.
                log.DoStep("{0}/{1}", 1, 3);
                // Names and steps are kept as their format strings, not as the formatted text.
                Assert.Equal("Article {0}", log.CurrentProcess().Name);
                Assert.Equal("{0}/{1}", log.CurrentProcess().Step);
                Assert.Same(log, ULog.ThreadLog);

                // DrainProcesses returns the stacks of all threads; this one is picked by managed
                // thread id, and the same object keeps tracking later pushes and pops.
                stack = ULog.DrainProcesses().Single(s => s.ThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId);
                Assert.Equal(2, stack.Depth);
                inner.Dispose();
                // A second Dispose on the same scope does not pop another level, so depth drops
                // from 2 to 1 only once.
                inner.Dispose();
                Assert.Equal(1, stack.Depth);
                Assert.Equal("Envoi ({0:F0}ko)", log.CurrentProcess().Name);
            }
            Assert.Equal(0, stack.Depth);
            Assert.Null(log.CurrentProcess());
        }

        [Fact]
        public void TextWithBracesAndNoArgumentsIsLoggedAsIs()
        {
            // With no arguments the braces are not treated as placeholders, so no format error is
            // raised.
            Assert.Equal("erreur { inattendue }", LoadResources.LoadPack.StringFormat("erreur { inattendue }"));
            var log = ULog.AppLog.OpenLog("Vente");
            var lines = Capture(() => log.Warning("erreur lors de l'impression : {\"code\":1}", Array.Empty<object>()));
            // The written line carries the log's context id next to the raw JSON.
            Assert.Contains(lines, l => l.Contains(log.CtxLogId) && l.Contains("{\"code\":1}"));
            Assert.True(log.HasWarning);
        }

        [Fact]
        public void NF525AuditIsRecordedAtAuditLevel()
        {
            var log = ULog.AppLog.OpenLog("Caisse");
            var lines = Capture(() =>
            {
                log.NF525.Audit150_ImprimanteIndisponible("Imprimante ticket désactivée", null);
                log.NF525.Audit140_ImportationDonnees("prestashop:1/42-ABC");
            });
            // Only audit entries are logged here; they count as entries and set the maximum level
            // to AUDIT.
            Assert.Equal(LogLevel.AUDIT, log.MaxLogLevel);
            Assert.Equal(2, log.NbEntries);
            Assert.Contains(lines, l => l.Contains("[AUDIT]") && l.Contains("150") && l.Contains("Imprimante ticket désactivée"));
            Assert.Contains(lines, l => l.Contains("[AUDIT]") && l.Contains("140") && l.Contains("prestashop:1/42-ABC"));
        }
    }
}
