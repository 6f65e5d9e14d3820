/*
 * Base class for a record editor shown in its own window. Fenetre builds the window with Valider
 * and Annuler buttons. On Load it calls OnOpeningCreation for an empty reference, or reads the row
 * with Lit and hands its values to ReceiptSQLData. Valider calls Enregistre, which validates with
 * CheckData and sends an add or update instruction through the replicator; the window closes only
 * on success. SqlSelect and IdTable must be set before an existing record is opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LienSGBDM;
using LoadResources;
using Npgsql;
using RepClient;
using RepGestionBase.Replication;
using RepGestionSQL;
using VegaControl;
using VegaControl.Templates;

namespace TemplateRecord
{
    /// <summary>
    /// Fiche d'une table, dans sa fenêtre : en création, ou lue par SqlSelect où IdTable vaut la référence ;
    /// Valider l'enregistre par l'instruction d'ajout ou de modification envoyée au réplicateur
    /// </summary>
    public abstract class RecordSQLObject : UserControl
    {
        protected VTooltip vToolTip = new VTooltip();

        public event EventHandler ContainerShown;

        public LienSGBDM.UIs.FileSchema TableSchema { get; } = new LienSGBDM.UIs.FileSchema();

        public string IdTable { get; set; } = "";

        public string SqlSelect { get; set; } = "";

        /// <summary>
        /// Référence de la fiche lue ; vide en création
        /// </summary>
        public string Reference { get; private set; } = "";

        /// <summary>
        /// Vrai quand la fiche a été enregistrée
        /// </summary>
        public bool Enregistree { get; private set; }

        protected abstract string GetSQLTableName();

        protected abstract string GetTitleOnCreate();

        protected abstract string GetTitleOnUpdate();

        protected virtual void OnOpeningCreation()
        {
        }

        protected virtual void ReceiptSQLData(string[] SqlDatas)
        {
        }

        protected abstract bool CheckData();

        protected abstract Instruction InstructionAdd();

        protected abstract Instruction InstructionUpdate(string reference);

        protected abstract Instruction InstructionDelete(string reference, string Quarantaine);

        /// <summary>
        /// Fenêtre de la fiche : en création si la référence est vide
        /// </summary>
        public AvForm.VForm Fenetre(string reference)
        {
            // A null reference is treated as a creation.
            Reference = reference ?? "";
            var fenetre = new AvForm.VForm { Text = Reference == "" ? GetTitleOnCreate() : GetTitleOnUpdate(), StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(Width, Height + 40) };
            var valider = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Valider, Dock = DockStyle.Right };
            var annuler = new VButtonTemplate { ButtonTemplate = VButtonTemplateType.Annuler, Dock = DockStyle.Right };
            var bas = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            bas.Controls.AddRange(new Control[] { valider, annuler });
            Dock = DockStyle.Fill;
            fenetre.Controls.Add(this);
            // bas is added after the record, so it docks at the bottom first and the record fills
            // the space above it.
            fenetre.Controls.Add(bas);
            fenetre.CancelButton = annuler;
            annuler.Click += delegate { fenetre.Close(); };
            // Filling waits for Load, so the subclass sees its controls in place. An exception
            // thrown by Lit surfaces during Load.
            fenetre.Load += delegate
            {
                if (Reference == "")
                    OnOpeningCreation();
                else
                    ReceiptSQLData(Lit());
            };
            fenetre.Shown += delegate { ContainerShown?.Invoke(this, EventArgs.Empty); };
            valider.Click += delegate
            {
                if (Enregistre())
                    fenetre.Close();
            };
            return fenetre;
        }

        private string[] Lit()
        {
            var resu = new List<string>();
            using (var cnx = new NpgsqlConnection(SGBDM.ListeConnexions))
            {
                cnx.Open();
                // SqlSelect must have no WHERE of its own. The key is compared as text through a
                // parameter. Example: "SELECT libelle FROM si_site" with IdTable "no_si_site"
                // becomes "SELECT libelle FROM si_site WHERE no_si_site::TEXT = @ref".
                var cmd = new NpgsqlCommand(SqlSelect + " WHERE " + IdTable + "::TEXT = @ref", cnx);
                cmd.Parameters.AddWithValue("ref", Reference);
                using (var reader = cmd.ExecuteReader())
                {
                    var ligne = new SQLReaderResult(reader);
                    if (!reader.Read())
                        throw new LException("Fiche {0} introuvable dans {1}", Reference, GetSQLTableName());
                    // Only the first row is read. Each column is read as a string through
                    // SQLReaderResult, and null becomes "", so ReceiptSQLData gets one string per
                    // selected column, in order.
                    for (int i = 0; i < reader.FieldCount; i++)
                        resu.Add(ligne.DataReader.GetString(i) ?? "");
                }
            }
            return resu.ToArray();
        }

        /// <summary>
        /// Vérifie la fiche puis envoie son instruction au réplicateur ; faux si elle n'est pas valide ou refusée
        /// </summary>
        public bool Enregistre()
        {
            if (!CheckData())
                return false;
            // An empty Reference sends the add instruction; otherwise the update for that
            // reference is sent.
            RepMessage msg = SGBDM.Replicateur.Send(new RepJob(Reference == "" ? InstructionAdd() : InstructionUpdate(Reference)));
            if (msg.AnswerCode != Codes.OK)
            {
                // A refused instruction shows the replicator's message and returns false, which
                // keeps the window open.
                MessageBox.Show(FindForm(), msg.Message, LoadPack.Translate("Enregistrement refusé"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            Enregistree = true;
            return true;
        }

        /// <summary>
        /// Met la fiche en quarantaine ("1") ou l'en sort ("0")
        /// </summary>
        public RepMessage Quarantaine(string reference, string quarantaine)
        {
            // The reply is returned unchecked, so the caller must test AnswerCode.
            return SGBDM.Replicateur.Send(new RepJob(InstructionDelete(reference, quarantaine)));
        }
    }
}
