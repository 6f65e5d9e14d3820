/*
 * Edits a customer in memory and saves it as one replication message. LoadMail copies every column
 * of the matching member row and its diffusion-list links; setters record only real changes in
 * _Modifies; Sauvegarde turns the member, family, address and list differences into instructions,
 * sends them together, then resets the change tracking so the next save sends only later edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;
using RepGestionBase.Replication;
using TemplateObjet.API;
using static RepCommon.Constantes;

namespace ralrifen_Clients
{
    public enum Sexe
    {
        Homme,
        Femme
    }

    /// <summary>
    /// Client : sa fiche (membre), sa famille de clients, son adresse et ses listes de diffusion
    /// </summary>
    public class MetierClient
    {
        private long? _NoMembre;
        private long? _NoFamilleClient;
        /// <summary>
        /// All member columns as read, plus values set since; it keeps its contents after a save.
        /// </summary>
        private readonly Dictionary<string, object> _Membre = new Dictionary<string, object>();
        /// <summary>
        /// Only family fields set since the last save, since it is cleared after each save.
        /// </summary>
        private readonly Dictionary<string, object> _FamilleClient = new Dictionary<string, object>();
        private readonly HashSet<string> _Modifies = new HashSet<string>();
        private long? _NoPays;
        /// <summary>
        /// Stored links: diffusion list number to its clidiffusionlien row number; _Listes is the
        /// wanted set of list numbers.
        /// </summary>
        private readonly Dictionary<long, long> _ListesLues = new Dictionary<long, long>();
        private readonly HashSet<long> _Listes = new HashSet<long>();

        /// <summary>
        /// Client dont la fiche porte ce mail, ou nouveau client
        /// </summary>
        public static MetierClient LoadMail(ContexteMetier ctx, string mail)
        {
            var c = new MetierClient();
            // Match is case-insensitive on the trimmed mail, skips quarantined members and takes
            // the lowest member number; DBNull columns are stored as null.
            ctx.SQLReader(string.Format("SELECT * FROM membre WHERE quarantaine = 0 AND LOWER(mail) = LOWER('{0}') ORDER BY no_membre LIMIT 1", FormatString.SqlEscape(mail.Trim())), r =>
            {
                for (int i = 0; i < r.DataReader.FieldCount; i++)
                    c._Membre[r.DataReader.GetName(i)] = r.DataReader.IsDBNull(i) ? null : r.DataReader.GetValue(i);
                c._NoMembre = (long)c._Membre["no_membre"];
                c._NoFamilleClient = (long)c._Membre["no_familleclient"];
            });
            // A new client has no links to read, so both list sets start empty.
            if (c._NoMembre != null)
                ctx.SQLReader(string.Format("SELECT no_clidiffusion, no_clidiffusionlien FROM clidiffusionlien WHERE no_membre = {0}", c._NoMembre), r =>
                {
                    c._ListesLues[r.DataReader.GetInt64(0)] = r.DataReader.GetInt64(1);
                    c._Listes.Add(r.DataReader.GetInt64(0));
                });
            return c;
        }

        public long? GetMembreNoMembre()
        {
            return _NoMembre;
        }

        public bool IsCreation()
        {
            return _NoMembre == null;
        }

        public bool IsChanged()
        {
            // Adding then removing the same list leaves the sets equal, so IsChanged stays false.
            return _Modifies.Count > 0 || !_Listes.SetEquals(_ListesLues.Keys);
        }

        private void Set(Dictionary<string, object> table, string champ, object valeur)
        {
            // Setting the value already held is not recorded; family fields start unread, so any
            // value set on them counts.
            if (table.TryGetValue(champ, out object lue) && Equals(lue, valeur))
                return;
            table[champ] = valeur;
            _Modifies.Add(champ);
        }

        public void SetMembreIdent(string ident) { Set(_Membre, "ident", ident); }
        public void SetMembreNom(string nom) { Set(_Membre, "nom", nom); }
        public void SetMembrePrenom(string prenom) { Set(_Membre, "prenom", prenom); }
        public void SetMembreMail(string mail) { Set(_Membre, "mail", mail); }
        public void SetMembreMemo(string memo) { Set(_Membre, "memo", memo); }
        public void SetMembreChef(bool chef) { Set(_Membre, "chef", chef); }
        public void SetMembreSexe(Sexe sexe) { Set(_Membre, "sexe", (int)sexe); }
        public void SetFamilleClientNoMagasin(long noMagasin) { Set(_FamilleClient, "no_magasin", noMagasin); }
        public void SetNoTypeCarte(long noTypeCarte) { Set(_FamilleClient, "no_typecarte", noTypeCarte); }

        public void SetAdressesNoPays(long noPays)
        {
            _NoPays = noPays;
            // The country is not held in a dictionary, so it is always marked changed.
            _Modifies.Add("no_pays");
        }

        public void SetMembreDateDeNaissance(DateTime? date)
        {
            // A null date stores 0 in all three fields.
            Set(_Membre, "jj1", date?.Day ?? 0);
            Set(_Membre, "mm1", date?.Month ?? 0);
            Set(_Membre, "aa1", date?.Year ?? 0);
        }

        public void AddListDiffustion(long noClidiffusion)
        {
            _Listes.Add(noClidiffusion);
        }

        public void RemoveListDiffustion(long noClidiffusion)
        {
            _Listes.Remove(noClidiffusion);
        }

        /// <summary>
        /// Enregistre la fiche, la famille (créée avec un nouveau client), l'adresse et les listes de diffusion en un message
        /// </summary>
        public void Sauvegarde(ContexteMetier ctx, bool replication)
        {
            Func<long> nouveauNo = () => ctx.SqlQueryScalar<long>("SELECT nextval('no_seq')");
            var instructions = new List<Instruction>();
            var creation = IsCreation();
            // The family number is drawn before the member number, and date_create is set only for
            // a new family.
            if (creation)
            {
                _NoFamilleClient = nouveauNo();
                _NoMembre = nouveauNo();
                _FamilleClient["date_create"] = DateTime.Now;
            }
            if (_FamilleClient.Count > 0)
            {
                _FamilleClient["t_lastmodif"] = DateTime.UtcNow;
                instructions.Add(new InsUpdateMagic("familleclient", _FamilleClient.Select(c => new Field(c.Key, c.Value)).ToArray(), _NoFamilleClient));
            }
            _Membre["no_familleclient"] = _NoFamilleClient;
            _Membre["t_lastmodif"] = DateTime.UtcNow;
            // A creation sends every member key; an update sends only changed names present among
            // the member keys, plus t_lastmodif.
            var champs = creation ? _Membre.Keys : _Modifies.Where(_Membre.ContainsKey).Concat(new[] { "t_lastmodif" });
            // no_membre is the row key passed separately, not a field.
            instructions.Add(new InsUpdateMagic("membre", champs.Where(c => c != "no_membre").Select(c => new Field(c, _Membre[c])).ToArray(), _NoMembre));
            if (_NoPays != null)
            {
                var adresses = ctx.SqlQueryListInt64(string.Format("SELECT no_adresses FROM adresses WHERE no_membre = {0}", _NoMembre));
                // The first existing address row of the member is updated; with none a new one is
                // numbered.
                instructions.Add(new InsUpdateMagic("adresses", new[] { new Field("no_membre", _NoMembre), new Field("no_pays", _NoPays) }, adresses.Count > 0 ? adresses[0] : nouveauNo()));
            }
            // ToDictionary draws each new link number once, so the same numbers are sent and then
            // recorded after the send.
            var ajouts = _Listes.Where(l => !_ListesLues.ContainsKey(l)).ToDictionary(l => l, l => nouveauNo());
            foreach (var liste in ajouts)
                instructions.Add(new InsUpdateMagic("clidiffusionlien", new[] { new Field("no_clidiffusion", liste.Key), new Field("no_membre", _NoMembre) }, liste.Value));
            // ToList copies the removed links first, since _ListesLues is changed inside the loop.
            foreach (var liste in _ListesLues.Where(l => !_Listes.Contains(l.Key)).ToList())
            {
                instructions.Add(new DeleteMagic("clidiffusionlien", liste.Value));
                _ListesLues.Remove(liste.Key);
            }
            ctx.SendToReplicateur(int.MaxValue, instructions, RepPriorities.Normal, JobTypes.Admin, null);

            // Reset only after the send, so the next save compares against what was just sent.
            _Modifies.Clear();
            _FamilleClient.Clear();
            foreach (var liste in ajouts)
                _ListesLues[liste.Key] = liste.Value;
        }
    }
}
