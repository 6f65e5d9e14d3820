using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using RepGestionBase;
using RepGestionBase.Replication;
using static RepCommon.Constantes;

namespace norteRo.Metier
{
    /// <summary>
    /// État d'une ligne : Avant = en service (quarantaine 0)
    /// </summary>
    public enum TypeQuarantaine
    {
        Avant
    }

    /// <summary>
    /// Passages des compteurs (table compterpassage) : entrées positives, sorties négatives
    /// </summary>
    public class MetierCompteurPassage
    {
        /// <summary>
        /// Sens d'un capteur ; les compteurs directs le nomment Normal, Double ou Inverse
        /// </summary>
        public enum TSens
        {
            Entree_Sortie,
            Entree,
            Sortie,
            Normal = Entree_Sortie,
            Double = Entree,
            Inverse = Sortie
        }

        public class CompteurPassage
        {
            public DateTime Date;
            public DateTime Heure;
            public int IdCapteur;
            public int IdMachine;
            public long No_Magasin;
            public int Passage;
            public TypeQuarantaine Quarantaine;
            public TSens Sens;
        }

        private readonly List<CompteurPassage> _CompteursPassage = new List<CompteurPassage>();

        public CompteurPassage AddCompteurPassage()
        {
            var cp = new CompteurPassage();
            _CompteursPassage.Add(cp);
            return cp;
        }

        /// <summary>
        /// Envoie les passages au réplicateur, en un message ; le réplicateur du programme les applique tout de suite
        /// </summary>
        public void Sauvegarde(ContexteReplicateur ctx, bool Attente)
        {
            ctx.SendToReplicateur(Math.Max(1, _CompteursPassage.Count), _CompteursPassage.Select(cp => new InsUpdateCompteurPassage(cp)), RepPriorities.Normal, JobTypes.Admin, null);
        }

        /// <summary>
        /// Ajoute le passage ou met à jour celui du même magasin, machine, capteur et heure
        /// </summary>
        private class InsUpdateCompteurPassage : Instruction
        {
            private readonly CompteurPassage _CompteurPassage;

            public InsUpdateCompteurPassage(CompteurPassage cp)
            {
                _CompteurPassage = cp;
            }

            public override void Execute(NpgsqlConnection cnx)
            {
                var cmd = new NpgsqlCommand(@"INSERT INTO compterpassage (no_magasin, idmachine, idcapteur, date, heure, passage, sens, quarantaine) VALUES (@m, @ma, @c, @d, @h, @p, @s, @q)
                    ON CONFLICT (no_magasin, idmachine, idcapteur, heure) DO UPDATE SET date = @d, passage = @p, sens = @s, quarantaine = @q", cnx);
                cmd.Parameters.AddWithValue("m", _CompteurPassage.No_Magasin);
                cmd.Parameters.AddWithValue("ma", _CompteurPassage.IdMachine);
                cmd.Parameters.AddWithValue("c", _CompteurPassage.IdCapteur);
                cmd.Parameters.AddWithValue("d", _CompteurPassage.Date);
                cmd.Parameters.AddWithValue("h", _CompteurPassage.Heure);
                cmd.Parameters.AddWithValue("p", _CompteurPassage.Passage);
                cmd.Parameters.AddWithValue("s", (int)_CompteurPassage.Sens);
                cmd.Parameters.AddWithValue("q", (int)_CompteurPassage.Quarantaine);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
