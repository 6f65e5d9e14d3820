/*
 * Base of a plug-in: subclasses give a name and entries, and may override the priority (0 by
 * default), the licence options they need (none by default) and parameter registration (nothing by
 * default). The internal properties call the overridable methods on every read.
 */
using IOLicence;
using Parametre;

namespace PlugIns
{
    /// <summary>
    /// Plug-in de Polaris : son nom, sa priorité, les options de licence qu'il demande et ses points d'entrée
    /// </summary>
    public abstract class Plugin
    {
        protected abstract string GetName();

        protected virtual int GetPriority()
        {
            return 0;
        }

        protected virtual IOLicenceOptions[] GetLicenceNeed()
        {
            return new IOLicenceOptions[0];
        }

        protected abstract PluginEntry[] GetEntries();

        public virtual void SetParamsList(ParamsSet Params)
        {
        }

        public string PluginName
        {
            get { return GetName(); }
        }

        internal int Priority
        {
            get { return GetPriority(); }
        }

        internal IOLicenceOptions[] LicenceNeed
        {
            get { return GetLicenceNeed(); }
        }

        internal PluginEntry[] Entries;

        /// <summary>
        /// Entries stays null until this runs. Each call asks GetEntries again and links every
        /// entry back to this plug-in.
        /// </summary>
        internal void LoadEntries()
        {
            Entries = GetEntries();
            foreach (var entry in Entries)
                entry.Plugin = this;
        }
    }
}
