/*
 * Sets up one stub PrestaShop shop per test: a Python script serving a temporary folder that holds
 * shop.json, plus a fresh database whose site 1 points at it. The constructor starts the script,
 * reads the listening port from its first output line, writes the seed rows and opens the
 * replicator context; tests then inspect files the stub writes through Fichier. Dispose stops the
 * script and removes the folder, so instances belong in a using block.
 */
using System;
using System.Diagnostics;
using System.IO;
using LienSGBDM;
using RepGestionBase;
using sydaZo.PrestaShop;

namespace Tests.PrestaShop
{
    /// <summary>
    /// Boutique de remplacement (stubs/prestashop) sur un dossier temporaire, et base neuve dont le site n°1 la vise
    /// </summary>
    public sealed class Boutique : IDisposable
    {
        public readonly string Dir;
        public readonly string Url;
        public readonly ContexteReplicateur Ctx;
        private readonly Process _Process;

        public Boutique(string shopJson, string options = "")
        {
            Dir = Path.Combine(Path.GetTempPath(), "boutique_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "shop.json"), shopJson);
            // The script is looked up next to the test binaries.
            var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "polarislink.py");
            _Process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" \"{Dir}\" {options}") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the script prints its first line; the second space-separated word of
            // that line is the port.
            Url = "http://127.0.0.1:" + _Process.StandardOutput.ReadLine().Split(' ')[1] + "/";

            var cs = Database.Create();
            // TaxesEquv "1=7" maps local tax group 1 to the shop's group 7, and the three RFS
            // codes match the sous_famille rows in Donnees.
            var config = new PrestaShopXmlConfig { URL = Url, APIKey = "cle", CodeRFSDivers = "DIV", CodeRFSFraisDePort = "PORT", CodeRFSFraisEmballage = "EMB",
                PaymentsEquv = "ps_checkpayment=CH", TaxesEquv = "1=7" };
            // Single quotes are doubled because the XML is pasted inside a SQL string literal.
            Database.Execute(cs, Donnees.Replace("{params}", config.ToXml().Replace("'", "''")));
            Ctx = SGBDM.Replicateur.NewContexte("test");
        }

        public string Fichier(string nom)
        {
            var chemin = Path.Combine(Dir, nom);
            // Returns null when the stub has not written that file.
            return File.Exists(chemin) ? File.ReadAllText(chemin) : null;
        }

        public void Dispose()
        {
            _Process.Kill();
            // Waiting for exit lets the process end before its folder is deleted.
            _Process.WaitForExit();
            Directory.Delete(Dir, true);
        }

        /// <summary>
        /// Seeds one store, seller 1 with code 7, a 20% tax, the DIV/PORT/EMB families, model robe
        /// with article 130 (size M, stock 4, pva 60, pa 25, code ROBE-M), photo 150 whose content
        /// is the bytes "photo", and site 1 with caisse 99.
        /// </summary>
        private const string Donnees = @"
INSERT INTO magasin (no_magasin, code_magasin, nom, no_societe, no_pays, no_monnaies) VALUES (1, 1, 'Paris', 1, 16384, 16384);
INSERT INTO vendeur VALUES (1, 7, 'Web');
INSERT INTO taxe VALUES (1, 16384, 1, 1, 0);
INSERT INTO tauxtaxe VALUES (1, 1, 0.2, '2000-01-01', '2100-01-01', 0);
INSERT INTO sous_famille VALUES (2, 'DIV', 'Divers', 1), (3, 'PORT', 'Port', 1), (4, 'EMB', 'Emballage', 1);
INSERT INTO modele (no_modele, code_modele, libelle, no_groupe_taxe) VALUES (100, 'robe', 'Robe', 1);
INSERT INTO critmod (no_critmod, no_modele, no_sequencephoto) VALUES (110, 100, 5);
INSERT INTO si_critmod (no_si_critmod, no_critmod, no_si_site, published) VALUES (111, 110, 1, 1);
INSERT INTO libtaille (no_libtaille, libelle, ordre) VALUES (120, 'M', 2), (121, 'L', 3);
INSERT INTO article (no_article, no_critmod, no_libtaille, no_magasin, stock, pva, pa) VALUES (130, 110, 120, 1, 4, 60, 25);
INSERT INTO code VALUES (140, 0, 'ROBE-M');
INSERT INTO critcode VALUES (141, 140, 110, 120);
INSERT INTO sequencephoto (no_sequencephoto) VALUES (5);
INSERT INTO photo VALUES (150, md5('photo'), 5, 'photo'::bytea);
INSERT INTO listesequencephoto (no_listesequencephoto, no_sequencephoto, no_photo) VALUES (151, 5, 150);
INSERT INTO si_site (no_si_site, params, no_vendeur, no_magasin, caisse, no_typecarte, stock_method) VALUES (1, '{params}', 1, 1, 99, 1, 2);";
    }
}
