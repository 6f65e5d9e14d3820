/*
 * Collects the steps of a treatment as immutable ProgressStep records. AddStep locks the list so
 * steps can be added from several threads.
 */
using System.Collections.Generic;

namespace TemplateObjet
{
    /// <summary>
    /// Étapes d'un traitement, affichées par sa fenêtre de progression
    /// </summary>
    public class ProgressStats
    {
        public readonly List<ProgressStep> Steps = new List<ProgressStep>();

        public void AddStep(ProgressStep Step)
        {
            // Code that enumerates Steps while steps may still be added needs to take the same
            // lock.
            lock (Steps)
                Steps.Add(Step);
        }
    }

    public class ProgressStep
    {
        public readonly string Title;
        public readonly string Description;
        public readonly bool Terminee;

        public ProgressStep(string Title, string Description, bool Terminee)
        {
            this.Title = Title;
            this.Description = Description;
            this.Terminee = Terminee;
        }
    }
}
