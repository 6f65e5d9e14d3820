/*
 * Lists the NF525 sales with their payments in a window with a close button. The list's fill
 * routine reads each sale joined to its payments and builds a tree: one parent row per sale
 * carrying the summed amount, and one child row per payment with its type and amount. The fill
 * runs when the list is generated, through its ThreadStart.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LienSGBDM;
using Listes;
using LoadResources;
using norteRo.Metier.Vente;

namespace Ventes
{
    public partial class ListeVentesNF525
    {
        /// <summary>
        /// Three columns: sale number, payment type (empty on sale rows) and amount formatted as
        /// currency.
        /// </summary>
        internal readonly ListeAvecBouton Ventes = new ListeAvecBouton { Dock = DockStyle.Fill };
        internal readonly Button BFermer = new Button { Dock = DockStyle.Bottom };

        public ListeVentesNF525()
        {
            Text = LoadPack.Translate("Ventes NF525");
            ClientSize = new System.Drawing.Size(480, 400);
            BFermer.Text = LoadPack.Translate("Fermer");
            Ventes.Columns.AddRange(new[] { new BColumnHeader { Text = LoadPack.Translate("Vente"), Width = 140 }, new BColumnHeader { Text = LoadPack.Translate("Règlement"), Width = 140 },
                new BColumnHeader { Text = LoadPack.Translate("Montant"), Width = 100, FormatChamp = RepCommon.ColumnCasing.Devise } });
            // Remplit runs whenever the list is generated, not in the constructor.
            Ventes.ThreadStart = Remplit;
            Controls.Add(Ventes);
            Controls.Add(BFermer);
        }

        /// <summary>
        /// Les ventes (ligvte), chacune suivie de ses règlements (regvte)
        /// </summary>
        private void Remplit(ref BListViewItem SelectedItem, BListViewItemCollection Items)
        {
            // Grouping relies on the ORDER BY: rows arrive sorted by no_ligvte, so a new sale
            // starts only when the formatted number differs from the last one added.
            var lignes = new List<_Ligne>();
            new ContexteFrontEnd(new DesignProgress.Traitment()).SQLReader(@"SELECT l.no_ligvte, t.libelle, g.rg FROM ligvte AS l LEFT JOIN regvte AS g ON (g.no_ligvte = l.no_ligvte)
                LEFT JOIN reglement AS t ON (t.no_reglement = g.no_reglement) ORDER BY l.no_ligvte, g.no_regvte", r =>
            {
                string no = Signature.FormatNF525DocumentNoInterne(r.DataReader.GetInt64(0));
                if (lignes.Count == 0 || lignes[lignes.Count - 1].No_LigVte != no)
                    lignes.Add(new _Ligne { No_LigVte = no });
                // A sale with no payment comes back from the LEFT JOIN with a null amount. It
                // stays as a sale with an empty payment list, shown with a total of 0.
                if (!r.DataReader.IsDBNull(2))
                    lignes[lignes.Count - 1].Regs.Add(new _Reg { Type = r.DataReader.GetString(1), Rg = r.DataReader.GetDecimal(2) });
            });
            foreach (_Ligne ligne in lignes)
            {
                // The sale row carries the sum of its payments. For example, payments of 20 and
                // 30.50 show 50.50.
                var vente = new BListViewItem(new BListViewModule(ligne.No_LigVte), new BListViewModule(""), new BListViewModule(ligne.Regs.Sum(g => g.Rg)));
                Items.Add(vente);
                foreach (_Reg reg in ligne.Regs)
                    Items.AddTree(new BListViewItem(new BListViewModule(""), new BListViewModule(reg.Type), new BListViewModule(reg.Rg)), vente);
            }
        }
    }
}
