/*
 * Registers the inventory module with the host: an inventory list entry under the Stock menu, an
 * extra tab on the stock record window, and an inventory entry in model selection. All three
 * entries require the NGP_INVENTAIRE right. The ReloadTitle handlers return the user's category
 * and level labels.
 */
using AvForm;
using PlugIns;
using FicheStock;
using LoadResources;
using Parametre;

namespace Inventaires {
	public class PlugInfos : Plugin {
		protected override string GetName() {
			return "Inventaires";
		}

		protected override PluginEntry[] GetEntries() {
			string newpref;

			// The translated Stock label plus "|" is put in front of the inventory entry's
			// translated label.
			newpref = LoadPack.Translate("&Stock") + "|";

			return new PluginEntry[] { 
				new VFormPluginEntry("", newpref+LoadPack.Translate("&Inventaires"), "", typeof(ListeInventaires), IOLicence.CSTRights.NGP_INVENTAIRE),
				new PluginWindowsAddonTab(typeof(TabFicheStock).ToString(), "conteneurTabForm1", "-", typeof(InventByModele), IOLicence.CSTRights.NGP_INVENTAIRE),
				new PluginSelectModele(LoadPack.Translate("Inventaires"), typeof(InventaireDirect), IOLicence.CSTRights.NGP_INVENTAIRE),
			};
		}

		/// <summary>
		/// Each ReloadTitle handler reads its label from the current user's settings when it is
		/// called, so the title follows any change to that setting.
		/// </summary>
		private void ReloadTitleCat1(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Categorie1;
		}

		private void ReloadTitleCat2(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Categorie2;
		}

		private void ReloadTitleCat3(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Categorie3;
		}

		private void ReloadTitleCat4(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Categorie4;
		}

		private void ReloadTitleNiveau1(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Niveau1;
		}

		private void ReloadTitleNiveau2(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Niveau2;
		}

		private void ReloadTitleNiveau3(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Niveau3;
		}

		private void ReloadTitleNiveau4(PluginEntry Source, out string Title) {
			Title = Parametre.CurrentUser.Params.LocalComportement.Niveau4;
		}
	}
}
