using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Npgsql;

namespace AvControl.Templates
{
    /// <summary>
    /// Base des contrôles de saisie : DataChanged signale une nouvelle valeur ; la liste des magasins en service
    /// </summary>
    public class AvTemplate : UserControl
    {
        public event EventHandler DataChanged;

        protected void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Magasins hors quarantaine : numéro et "code - nom" (aucun sans base ouverte)
        /// </summary>
        protected static List<KeyValuePair<string, string>> ListeMagasins()
        {
            var resu = new List<KeyValuePair<string, string>>();
            if (LienSGBDM.SGBDM.Replicateur == null)
                return resu;
            using (var cnx = new NpgsqlConnection(LienSGBDM.SGBDM.Replicateur.ConnectionString))
            {
                cnx.Open();
                using (var reader = new NpgsqlCommand("SELECT no_magasin, code_magasin, nom FROM magasin WHERE quarantaine = 0 ORDER BY code_magasin", cnx).ExecuteReader())
                    while (reader.Read())
                        resu.Add(new KeyValuePair<string, string>(Convert.ToString(reader.GetValue(0)),
                            Convert.ToString(reader.GetValue(1)) + " - " + Convert.ToString(reader.GetValue(2))));
            }
            return resu;
        }
    }
}
