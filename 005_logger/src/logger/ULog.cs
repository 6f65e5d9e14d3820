/*
 * ULog is a logging context that carries an identity (name, user, session, remote end point and
 * two context ids), counts its entries per level and hands every entry to its ULogSystem through
 * RecordLogEntry. Child contexts come from OpenLog, which copies the parent's identity and either
 * keeps or renews the context log id. Separately, a static dictionary keyed by managed thread id
 * holds one LogProcessStack per thread to track nested operations. Do and DoAndLog push onto it,
 * DoChange replaces the top, DoStep rewrites the top's step, and EndDo pops. ThreadLog reads back
 * the ULog that last pushed on the current thread.
 */
namespace logger
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;

    using LoadResources;

    public class ULog
    {
        /// <summary>
        /// Per-thread stack of open operations: Stack[Depth - 1] is the top, and LogProcess objects
        /// stay in their slots after a pop so later pushes can reuse them.
        /// </summary>
        public class LogProcessStack
        {
            public readonly int ThreadId;

            /// <summary>
            /// Number of active slots, kept between 0 and __LOGPROCESS_MAX_DEPTH by the check in Do
            /// and DoAndLog and the Depth &gt; 0 check in EndDo.
            /// </summary>
            public int Depth;

            /// <summary>
            /// Written by Do and DoAndLog and read by ThreadLog; EndDo does not clear it, so it
            /// still points at the last pusher after the stack empties.
            /// </summary>
            internal ULog LastLog;

            public LogProcess[] Stack = new LogProcess[__LOGPROCESS_MAX_DEPTH];

            internal LogProcessStack(int threadId)
            {
                ThreadId = threadId;
            }
        }
        /// <summary>
        /// Snapshot of a process's step text and arguments, returned by the DoStep overloads so the
        /// caller can put the previous step back with RestoreStep.
        /// </summary>
        public class ULogStep
        {
            internal readonly string Step;
            internal readonly object Args;

            internal ULogStep(string step, object args = null)
            {
                this.Step = step;
                this.Args = args;
            }
        }

        /// <summary>
        /// Capacity of every LogProcessStack; a push at this depth is not stacked and Do returns
        /// null.
        /// </summary>
        private const int __LOGPROCESS_MAX_DEPTH = 20;
        /// <summary>
        /// Guards the read-then-increment of _GeneralId in the constructor and in StartSession, so
        /// contexts created at the same time on different threads never get the same number.
        /// </summary>
        static readonly object _IdSync = new object();

        /// <summary>
        /// Process-wide default context, also returned by ThreadLog when the current thread has
        /// never pushed a process.
        /// </summary>
        public static ULog AppLog = new ULogSystem().CreateLog("app");

        /// <summary>
        /// Shared sequence appended to LogSystem.SystemCtxId. For example, a SystemCtxId of X with
        /// the counter at 7 gives the id X7, and the counter becomes 8.
        /// </summary>
        private static long _GeneralId;

        /// <summary>
        /// One stack per managed thread id. Entries are added on a thread's first use and nothing
        /// in this class removes them, so a thread id that comes back finds its earlier stack.
        /// </summary>
        private static ConcurrentDictionary<int, LogProcessStack> _ProcessInfos
            = new ConcurrentDictionary<int, LogProcessStack>();

        public static ULog ThreadLog
        {
            get
            {
                // GetOrAdd creates an empty stack on first use, so this getter also registers the
                // calling thread.
                var threadId = Thread.CurrentThread.ManagedThreadId;
                LogProcessStack LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(key);
                });
                return LastDo.LastLog ?? AppLog;
            }
        }

        public readonly ULogSystem LogSystem;

        /// <summary>
        /// Per-context flag, combined with the system-wide flag in every debug check.
        /// </summary>
        private bool _DebugMode;

        internal ILoggableTraitment _AttachedTraitment;

        internal String _LogName;

        internal string _User; // no_profil ou no_rep ou no_app
        internal string _SessionID;
        internal string _RemoteEndPoint; // Remote end point  : IP

        internal String _CtxId; // Pas le même que le Service Context Id, qui sert à regrouper les logs entre applis
        /// <summary>
        /// Always overwritten by the constructor, so the empty initial value is never observed.
        /// </summary>
        internal String _CtxLogId = ""; // Id unique d'action log

        private AccesAuditNF525 _NF525;

        /// <summary>
        /// Last stack this context looked up. A ULog can be used from several threads, so every
        /// user compares its ThreadId with the current thread before trusting it and otherwise
        /// looks the stack up again in _ProcessInfos.
        /// </summary>
        private LogProcessStack _LogProcessStackCache;

        public AccesAuditNF525 NF525
        {
            get
            {
                // Created on first access and then reused for the life of this context.
                if (_NF525 == null)
                    _NF525 = new AccesAuditNF525(this);
                return _NF525;
            }
        }

        /// <summary>
        /// Set by the constructor and copied or overridden by OpenLog.
        /// </summary>
        public bool Propagate { get; set; }

        public string Name
        {
            get
            {
                return _LogName;
            }
        }

        public string CtxID
        {
            get
            {
                return _CtxId;
            }
        }

        public string CtxLogId
        {
            get
            {
                return _CtxLogId;
            }
        }

        public int NUR
        {
            get
            {
                return LogSystem.NUR;
            }
        }

        public ILoggableTraitment AttachedTraitment
        {
            get
            {
                return _AttachedTraitment;
            }
        }

        internal ULog(ULogSystem systemLog, string logName, bool propagate = false, string ctxLogId = null)
        {
            // When ctxLogId is null a fresh id is drawn from the shared counter; otherwise the
            // given id is kept, which is how OpenLog lets children share their parent's operation
            // id. _CtxId stays null until StartSession runs or OpenLog copies it.
            LogSystem = systemLog;
            _LogName = logName;
            if (ctxLogId == null)
            {
                long generalId;
                lock (_IdSync)
                {
                    generalId = _GeneralId;
                    _GeneralId++;
                }
                _CtxLogId = LogSystem.SystemCtxId + generalId;
            }
            else
                _CtxLogId = ctxLogId;
            Propagate = propagate;
        }

        /// <summary>
        /// A utiliser pour le début d'une opération qui se continuera peut-être dans d'autres threads ou services
        /// Ouvre un nouveau context de log avec le même nom que le parent ou le nom logName si différent
        /// Le Context log ID est nouveau
        /// </summary>
        public ULog CreateLogOperation(string logName = null)
        {
            // newOperation true gives the child a fresh CtxLogId, while newCtx false keeps the
            // parent's _CtxId, so only the operation id changes.
            return OpenLog(logName, null, false, true);
        }

        /// <param name="propagate">Propage automatiquement les logs dans les autres</param>
        public ULog OpenLog(string logName = null, bool? propagate = null, bool newCtx=false, bool newOperation =false, string logTxt = null, params object[] args)
        {
            // The child keeps the parent's CtxLogId unless newOperation is set. The propagate
            // value passed here is replaced a few lines below.
            ULog ctx = new ULog(LogSystem, logName, false, newOperation ? null : _CtxLogId);
            ctx._DebugMode = _DebugMode;
            ctx._User = _User;
            ctx._RemoteEndPoint = _RemoteEndPoint;
            ctx._SessionID = _SessionID;
            ctx._CtxId = _CtxId;
            // A null logName makes the child inherit the parent's name.
            if (logName == null)
                ctx._LogName = _LogName;
            else
                ctx._LogName = logName;
            if (propagate != null)
                ctx.Propagate = propagate.Value;
            else
                ctx.Propagate = Propagate;

            // StartSession runs after _CtxId was copied from the parent, so a new context id
            // replaces the inherited one instead of being overwritten by it.
            if (newCtx)
                ctx.StartSession();
            // The opening message is logged on the child, so it counts in the child's counters and
            // not the parent's.
            if (logTxt != null)
                ctx.Info(logTxt, args);

            return ctx;
        }

        /// <summary>
        /// Vide le cache des nombres de logs par niveau
        /// </summary>
        public void ResetErrorsCount()
        {
            // A new zeroed array sets HasErrors, HasWarning, HasEntry and NbEntries back to their
            // empty state.
            _Counters = new int[ULogSystem._LogLevelNumber];
        }
        public bool DebugMode
        {
            get
            {
                // The setter only changes the local flag, so a context cannot switch off debug
                // output enabled on the system.
                return LogSystem._DebugMode || _DebugMode;
            }
            set
            {
                _DebugMode = value;
            }
        }

        /// <summary>
        /// One counter per level, indexed by the level cast to int; every logging method increments
        /// the slot of the level it records.
        /// </summary>
        private int[] _Counters = new int[ULogSystem._LogLevelNumber];


        public void AttachTraitment(ILoggableTraitment traitement)
        {
            _AttachedTraitment = traitement;
        }
        public bool HasErrors
        {
            get
            {
                // Errors cover both ERR and CRITICAL entries.
                return _Counters[(int)LogLevel.ERR] + _Counters[(int)LogLevel.CRITICAL] > 0;
            }
        }

        public bool HasWarning
        {
            get { return _Counters[(int)LogLevel.WARN] > 0; }
        }

        public bool HasEntry
        {
            get
            {
                return NbEntries > 0; 
            }
        }

        public int NbEntries
        {
            get
            {
                // Sums every level. DEBUG entries are counted only when they were actually
                // recorded, which happens in debug mode.
                int total = 0;
                foreach(var count in _Counters)
                {
                    total += count;
                }
                return total;
            }
        }
        public LogLevel MaxLogLevel
        {
            get
            {
                // Checks levels from most to least severe. For example, one WARN and three INFO
                // entries give WARN. DEBUG is returned both when only debug entries exist and when
                // nothing has been logged.
                if (_Counters[(int)LogLevel.CRITICAL] > 0)
                    return LogLevel.CRITICAL;
                else if (_Counters[(int)LogLevel.ERR] > 0)
                    return LogLevel.ERR;
                if (_Counters[(int)LogLevel.WARN] > 0)
                    return LogLevel.WARN;
                if (_Counters[(int)LogLevel.AUDIT] > 0)
                    return LogLevel.AUDIT;
                if (_Counters[(int)LogLevel.INFO] > 0)
                    return LogLevel.INFO;
                return LogLevel.DEBUG;
            }
        }

        /// <summary>
        /// Niveau d'information pour distinguer les logs
        /// </summary>
        /// <param name="logTxt">Texte du log (pour le formatage, utilisé dans le format passe les arguments)</param>
        /// <param name="args">Argument pour formatage</param>
        [Conditional("DEBUG")]
        public void Assert(string logTxt, params object[] args)
        {
            // The Conditional attribute removes calls from callers compiled without the DEBUG
            // symbol. Even when a call is kept, it records only in debug mode.
            if (LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)LogLevel.DEBUG]++;
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, LoadPack.StringFormat(logTxt ?? "", args), null);
            }
        }

        /// <param name="exception">The exception instance to log.</param>
        public void Log(Exception exception)
        {
            // Exception-only entries are always ERR and carry no message text.
            _Counters[(int)LogLevel.ERR]++;
            LogSystem.RecordLogEntry(LogLevel.ERR, this, null, exception);
        }
        public void Log(LogLevel logLevel, Exception exception)
        {
            // Unlike the text overloads of Log, this one is not filtered by debug mode, so a DEBUG
            // exception is always counted and recorded.
            _Counters[(int)logLevel]++;
            LogSystem.RecordLogEntry(logLevel, this, null, exception);
        }

        public void Debug(string logTxt)
        {
            // The counter is incremented only inside the check, so skipped debug calls leave
            // NbEntries unchanged.
            if (LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)LogLevel.DEBUG]++;
                // With no arguments the text goes through Translate rather than StringFormat.
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, LoadPack.Translate(logTxt ?? ""), null);
            }
        }

        public void Debug(string logTxt, object arg)
        {
            if (LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)LogLevel.DEBUG]++;
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, LoadPack.StringFormat(logTxt ?? "", arg), null);
            }
        }

        public void Debug(string logTxt, object arg1, object arg2)
        {
            if (LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)LogLevel.DEBUG]++;
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, LoadPack.StringFormat(logTxt ?? "", arg1, arg2), null);
            }
        }

        public void Debug(string logTxt, params object[] args)
        {
            if (LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)LogLevel.DEBUG]++;
                LogSystem.RecordLogEntry(LogLevel.DEBUG, this, LoadPack.StringFormat(logTxt ?? "", args), null);
            }
        }

        public void Warning(string logTxt, params object[] args)
        {
            // Warning, Error, Critical, Info and Audit record unconditionally, whatever the debug
            // mode.
            _Counters[(int)LogLevel.WARN]++;
            LogSystem.RecordLogEntry(LogLevel.WARN, this, LoadPack.StringFormat(logTxt ?? "", args), null);
        }

        public void Error(string logTxt, params object[] args)
        {
            _Counters[(int)LogLevel.ERR]++;
            LogSystem.RecordLogEntry(LogLevel.ERR, this, LoadPack.StringFormat(logTxt ?? "", args), null);
        }
        public void Critical(string logTxt, params object[] args)
        {
            _Counters[(int)LogLevel.CRITICAL]++;
            LogSystem.RecordLogEntry(LogLevel.CRITICAL, this, LoadPack.StringFormat(logTxt ?? "", args), null);
        }

        public void Warning(Exception ex)
        {
            _Counters[(int)LogLevel.WARN]++;
            LogSystem.RecordLogEntry(LogLevel.WARN, this, null, ex);
        }
        public void Error(Exception ex)
        {
            _Counters[(int)LogLevel.ERR]++;
            LogSystem.RecordLogEntry(LogLevel.ERR, this, null, ex);
        }
        public void Critical(Exception ex)
        {
            _Counters[(int)LogLevel.CRITICAL]++;
            LogSystem.RecordLogEntry(LogLevel.CRITICAL, this, null, ex);
        }

        public void Warning(Exception ex, string logTxt, params object[] args)
        {
            _Counters[(int)LogLevel.WARN]++;
            LogSystem.RecordLogEntry(LogLevel.WARN, this, LoadPack.StringFormat(logTxt ?? "", args), ex);
        }

        public void Error(Exception ex, string logTxt, params object[] args)
        {
            _Counters[(int)LogLevel.ERR]++;
            LogSystem.RecordLogEntry(LogLevel.ERR, this, LoadPack.StringFormat(logTxt ?? "", args), ex);
        }

        public void Critical(Exception ex, string logTxt, params object[] args)
        {
            _Counters[(int)LogLevel.CRITICAL]++;
            LogSystem.RecordLogEntry(LogLevel.CRITICAL, this, LoadPack.StringFormat(logTxt ?? "", args), ex);
        }

        public void Info(string logTxt, params object[] args)
        {
            _Counters[(int)LogLevel.INFO]++;
            LogSystem.RecordLogEntry(LogLevel.INFO, this, LoadPack.StringFormat(logTxt ?? "", args), null);
        }

        public void Audit(string logTxt, params object[] args)
        {
            _Counters[(int)LogLevel.AUDIT]++;
            LogSystem.RecordLogEntry(LogLevel.AUDIT, this, LoadPack.StringFormat(logTxt ?? "", args), null);
        }

        public string User
        {
            get
            {
                return _User;
            }
        }

        public string RemoteEndPoint
        {
            get
            {
                return _RemoteEndPoint;
            }
        }

        public void Log(LogLevel typeLog, string logTxt)
        {
            // Only DEBUG is filtered by debug mode; every other level is counted and recorded.
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)typeLog]++;
                LogSystem.RecordLogEntry(typeLog, this, LoadPack.Translate(logTxt ?? ""), null);
            }
        }

        public void Log(LogLevel typeLog, string logTxt, object arg)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)typeLog]++;
                // An object[] that arrives through this single object parameter is spread as the
                // format arguments instead of being formatted as one value.
                if (arg is object[] args)
                    LogSystem.RecordLogEntry(typeLog, this, LoadPack.StringFormat(logTxt ?? "", args), null);
                else
                    LogSystem.RecordLogEntry(typeLog, this, LoadPack.StringFormat(logTxt ?? "", arg), null);
            }
        }

        public void Log(LogLevel typeLog, string logTxt, object arg1, object arg2)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)typeLog]++;
                LogSystem.RecordLogEntry(typeLog, this, LoadPack.StringFormat(logTxt ?? "", arg1, arg2), null);
            }
        }

        public void Log(LogLevel typeLog, string logTxt, params object[] args)
        {
            if (typeLog != LogLevel.DEBUG || LogSystem._DebugMode || _DebugMode)
            {
                _Counters[(int)typeLog]++;
                LogSystem.RecordLogEntry(typeLog, this, LoadPack.StringFormat(logTxt ?? "", args), null);
            }
        }

        public void Log(LogLevel typeLog, string logTxt, Exception exception, params object[] args)
        {
            // Same filter as the other Log overloads; the exception goes to RecordLogEntry
            // together with the formatted text.
            if (typeLog != LogLevel.DEBUG || _DebugMode || LogSystem._DebugMode)
            {
                _Counters[(int)typeLog]++;
                LogSystem.RecordLogEntry(typeLog, this, LoadPack.StringFormat(logTxt ?? "", args), exception);
            }
        }

        public static LogProcessStack[] DrainProcesses()
        {
            // Returns the live stack objects of every thread seen so far, not copies of them, so
            // their Depth and slots can change while the caller reads them.
            return _ProcessInfos.Values.ToArray();
        }

        public void SetInformation(
            string no_profil=null,
            long no_app=0,
            string no_service= null,
            string sessionID=null,
            IPEndPoint endPoint = null
            )
        {
            // Each parameter left null or 0 keeps the current value.
            if (endPoint != null)
                _RemoteEndPoint = endPoint.ToString();
            // Later assignments win. Given no_profil, no_service and no_app together, _User ends
            // as "app:" followed by no_app.
            if (no_profil!=null)
                _User = "user:" + no_profil;
            if (no_service != null)
                _User = "rep:"+no_service;
            if (no_app != 0)
                _User = "app:"+no_app.ToString();
            if (sessionID != null)
                _SessionID = sessionID;
        }

        public bool IsForUser(string noProfil)
        {
            // Null or empty input never matches, even when _User was never set.
            if (noProfil == "" || noProfil == null)
                return false;
            // Builds the same prefixed form that SetInformation stores, so the match is an exact
            // string comparison.
            return _User == "user:" + noProfil;
        }
        public bool IsForService(string noService)
        {
            if (noService == "" || noService == null)
                return false;
            return _User == "rep:" + noService;
        }
        public bool IsForApp(long noApp)
        {
            if (noApp == 0)
                return false;
            return _User == "app:" + noApp.ToString();
        }

        private void StartSession()
        {
            // Draws from the same counter as the constructor, so a context id and a context log id
            // never get the same number.
            long generalId;
            lock (_IdSync)
            {
                generalId = _GeneralId;
                _GeneralId++;
            }
            _CtxId = LogSystem.SystemCtxId + generalId;
        }

        /// <summary>
        /// Returns the top open process of the calling thread, or null when nothing is open. It
        /// takes no lock.
        /// </summary>
        public LogProcess CurrentProcess()
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            // The cached stack is reused only when it belongs to the calling thread; otherwise it
            // is fetched or created and cached again.
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            return LastDo.Depth > 0 ? LastDo.Stack[LastDo.Depth - 1] : null;
        }

        /// <summary>
        /// Replaces the top process's step, clears its arguments and returns the previous step for
        /// RestoreStep. It returns null when no process is open.
        /// </summary>
        public ULogStep DoStep(string step)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            // Locking the stack object serialises this change with the other methods here that
            // lock the same stack.
            lock (LastDo)
            {
                if (LastDo.Depth > 0)
                {
                    var process = LastDo.Stack[LastDo.Depth - 1];
                    if (process != null)
                    {
                        var prevStep = new ULogStep(process.Step, process.StepArgs);
                        process.Step = step;
                        process.StepArgs = null;
                        return prevStep;
                    }
                }

                return null;
            }
        }

        public ULogStep DoStep(string step, object arg)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            lock (LastDo)
            {
                if (LastDo.Depth > 0)
                {
                    var process = LastDo.Stack[LastDo.Depth - 1];
                    if (process != null)
                    {
                        var prevStep = new ULogStep(process.Step, process.StepArgs);
                        process.Step = step;
                        // The single argument is stored as is, so RestoreStep can hand back a
                        // saved argument or array unchanged.
                        process.StepArgs = arg;
                        return prevStep;
                    }
                }
                return null;
            }
        }

        public ULogStep DoStep(string step, object arg1, object arg2 )
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            lock (LastDo)
            {
                if (LastDo.Depth > 0)
                {
                    var process = LastDo.Stack[LastDo.Depth - 1];
                    if (process != null)
                    {
                        var prevStep = new ULogStep(process.Step, process.StepArgs);
                        process.Step = step;
                        // The two arguments are packed into one array stored as StepArgs.
                        process.StepArgs = new object[] { arg1, arg2 };
                        return prevStep;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// This params variant returns nothing, so the previous step cannot be restored after
        /// calling it.
        /// </summary>
        public void DoStep(string step, params object[] args)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            lock (LastDo)
            {
                if (LastDo.Depth > 0)
                {
                    var process = LastDo.Stack[LastDo.Depth - 1];
                    if (process != null)
                    {
                        process.Step = step;
                        process.StepArgs = args;
                    }
                }
            }
        }

        public void RestoreStep(ULogStep step)
        {
            // With no saved step, DoStep("") leaves an empty step with null arguments.
            if (step == null) {
                DoStep("");
                return;
            }
            // Args has static type object, so this calls the single-argument overload and stores
            // the saved value unchanged; the ULogStep it returns is discarded.
            DoStep(step.Step, step.Args);
        }

        /// <summary>
        /// Pushes a process for the calling thread and marks this context as the thread's last log.
        /// Past the maximum depth nothing is stacked, the action is only written as a debug entry
        /// in debug mode, and the caller gets null.
        /// </summary>
        public LogProcess Do(string action, params object[] args)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            lock (LastDo)
            {
                LastDo.LastLog = this;
                if (LastDo.Depth < __LOGPROCESS_MAX_DEPTH)
                {
                    // Slot objects are created once and then reused, so every field is reset here,
                    // including _Disposed, which must be false for the reused object.
                    var resu = LastDo.Stack[LastDo.Depth];
                    if (resu == null)
                    {
                        resu = new LogProcess();
                        LastDo.Stack[LastDo.Depth] = resu;
                    }
                    resu._Logs = this;
                    resu._Disposed = false;
                    resu.Args = args;
                    resu.Name = action;
                    // Start time is stored in UTC ticks.
                    resu.StartTime = DateTime.UtcNow.Ticks;
                    LastDo.Depth++;
                    if (LogSystem._DebugMode || _DebugMode)
                        Log(LogLevel.DEBUG, "Début : " + action, args);
                    return resu;
                }
                else
                {
                    if (LogSystem._DebugMode || _DebugMode)
                        Debug(action, args);
                    return null;
                }
            }
        }


        /// <summary>
        /// Same push as Do, but the action is always recorded as an Info entry, with the "Début : "
        /// prefix added only in debug mode. Past the maximum depth it still logs and returns null.
        /// </summary>
        public LogProcess DoAndLog(string action, params object[] args)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            lock (LastDo)
            {
                LastDo.LastLog = this;
                if (LastDo.Depth < __LOGPROCESS_MAX_DEPTH)
                {
                    var resu = LastDo.Stack[LastDo.Depth];
                    if (resu == null)
                    {
                        resu = new LogProcess();
                        LastDo.Stack[LastDo.Depth] = resu;
                    }
                    resu._Logs = this;
                    resu._Disposed = false;
                    resu.Args = args;
                    resu.Name = action;
                    resu.StartTime = DateTime.UtcNow.Ticks;
                    LastDo.Depth++;
                    if (LogSystem._DebugMode || _DebugMode)
                        Info("Début : " + action, args);
                    else
                        Info(action, args);
                    return resu;
                }
                else
                {
                    Info(action, args);
                    return null;
                }
            }
        }

        /// <summary>
        /// Reuses the top process for a new action instead of pushing. It clears the step and
        /// restarts StartTime, leaves Depth unchanged and does nothing when no process is open.
        /// </summary>
        public void DoChange(string action, params object[] args)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            lock (LastDo)
            {
                if (LastDo!= null && LastDo.Depth > 0)
                {
                    var resu = LastDo.Stack[LastDo.Depth - 1];
                    if (resu != null)
                    {
                        // Recorded only in debug mode, because Log filters DEBUG entries.
                        Log(LogLevel.DEBUG, "Changement pour : " + action, args);
                        resu._Logs = this;
                        resu.Name = action;
                        resu.Args = args;
                        resu.Step = "";
                        resu.StepArgs = null;
                        resu.StartTime = DateTime.UtcNow.Ticks;
                    }
                }
            }
        }
        /// <summary>
        /// Same replacement as DoChange, plus an Info entry recorded in every mode.
        /// </summary>
        public void DoChangeAndLog(string action, params object[] args)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
                _LogProcessStackCache = LastDo;
            }
            lock (LastDo)
            {
                if (LastDo != null && LastDo.Depth > 0)
                {
                    var resu = LastDo.Stack[LastDo.Depth - 1];
                    if (resu != null)
                    {
                        Log(LogLevel.DEBUG, "Changement pour : " + action, args);
                        Info(action, args);
                        resu._Logs = this;
                        resu.Name = action;
                        resu.Args = args;
                        resu.Step = "";
                        resu.StepArgs = null;
                        resu.StartTime = DateTime.UtcNow.Ticks;
                    }
                }
            }
        }

        /// <summary>
        /// Pops the top slot of the calling thread. processToEnd only supplies the name and
        /// arguments of the debug entry, and it is read only in debug mode. When nothing is open,
        /// nothing is popped.
        /// </summary>
        internal void EndDo(LogProcess processToEnd)
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            var LastDo = _LogProcessStackCache;
            if (LastDo == null || LastDo.ThreadId != threadId)
            {
                LastDo = _ProcessInfos.GetOrAdd(threadId, key =>
                {
                    return new LogProcessStack(threadId);
                });
            }
            lock (LastDo)
            {
                if (LogSystem._DebugMode || _DebugMode)
                    Log(LogLevel.DEBUG, "Fin : " + processToEnd.Name, processToEnd.Args);
                if (LastDo != null && LastDo.Depth > 0)
                {
                    LastDo.Depth--;
                    // The popped slot keeps its object for the next push but loses its log, name,
                    // arguments and step.
                    var resu = LastDo.Stack[LastDo.Depth];
                    if (resu != null)
                    {
                        resu._Logs = null;
                        resu.Name = "";
                        resu.Args = null;
                        resu.Step = "";
                        resu.StepArgs = null;
                    }
                }
            }
        }
        /// <summary>
        /// Prefixes the optional title with " : " and lets LogSystem append the exception text to
        /// the same builder.
        /// </summary>
        public string FormatException(Exception ex, string title = null)
        {
            var builder = new StringBuilder();
            if (title != null)
            {
                builder.Append(title);
                builder.Append(" : ");
            }
            LogSystem.FormatException(builder, ex);
            return builder.ToString();

        }
    }
}
