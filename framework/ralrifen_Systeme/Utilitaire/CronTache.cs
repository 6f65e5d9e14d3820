using System;
using RepGestionBase;
using TemplateObjet;

namespace ralrifen_Systeme.Utilitaire
{
    /// <summary>
    /// Tâche planifiée exécutée par le réplicateur
    /// </summary>
    public abstract class CronTache
    {
        public class CronTacheRunOutArgs
        {
            public bool IsError;
            public string Message;
        }

        public virtual string LogName => "cron";
        public virtual bool ModernLog => false;
        public virtual int LogSendTrigger => 0;

        protected abstract void Run(ContexteReplicateur ctx, CronTacheRunOutArgs OutArgs);

        protected virtual void LoadArgs(string args)
        {
        }

        /// <summary>
        /// Exécute la tâche avec ses paramètres, dans un journal à son nom
        /// </summary>
        public CronTacheRunOutArgs Execute(ContexteReplicateur ctx, string args)
        {
            var outArgs = new CronTacheRunOutArgs();
            using (ctx.UseLog(LogName, true))
            {
                try
                {
                    LoadArgs(args);
                    Run(ctx, outArgs);
                }
                catch (Exception e)
                {
                    outArgs.IsError = true;
                    outArgs.Message = outArgs.Message ?? e.Message;
                    ctx.Logs.Error(e);
                }
            }
            return outArgs;
        }
    }

    /// <summary>
    /// Tâche planifiée dont les paramètres sont un objet sérialisé en XML
    /// </summary>
    public abstract class CronTacheWithArgs<T> : CronTache where T : SerializableXml<T>
    {
        protected T _Configuration;

        protected override void LoadArgs(string args)
        {
            _Configuration = SerializableXml<T>.LoadFromXML(args);
        }
    }
}
