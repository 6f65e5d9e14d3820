/*
 * Runs a scheduled synchronisation between the replication service and one PrestaShop site, driven
 * by the XML-serialisable arguments declared below. Run first checks the licence and the service
 * mode, then compares the count of active sites with the licence limit. It then loads the site's
 * settings, runs a full LinkApi sync and, when a preproduction URL is set, a second sync against
 * it. The outcome goes to OutArgs, and any failure is logged and rethrown.
 */
using System;
using RepGestionBase;
using TemplateObjet;
using IOLicence;
using LoadResources;
using sydaZo.PrestaShop.LinkApi;
using ralrifen_Systeme.Utilitaire;

namespace sydaZo.PrestaShop.Cron
{
	public class PrestaShopCron : CronTacheWithArgs<PrestaShopCronArgs>
	{
		public override string LogName => "prestashop";
		public override bool ModernLog => true;
		public override int LogSendTrigger => 2;

		protected override void Run(ContexteReplicateur ctx, CronTache.CronTacheRunOutArgs OutArgs)
		{
			// A licence count of zero or less means the option is absent, so the task refuses to
			// run.
			int nbsite_max = ctx.IOLicence.GetOptionNb(IOLicenceOptions.IOLICENCE_LINKAPI_NBSITE);
			if (nbsite_max <= 0) throw new LException("Vous ne disposez pas de l'option de pont PrestaShop, la tâche de synchronisation est désactivée.");
			if (!ctx.Daemon.IsTLR) throw new LException("La tâche d'exportation vers PrestaShop ne fonctionne que sur le service de réplication principal.");
			if (ctx.Daemon.IsIsolated) throw new LException("Vous êtes en mode isolé (mode école), la tâche de synchronisation est désactivée.");
			if (ctx.Daemon.ModeEcoleCaisse) throw new LException("Vous êtes en mode école (caisse), la tâche de synchronisation est désactivée.");

			// The checks above throw before this try, so they leave OutArgs unset and are not
			// logged by the catch below.
			try
			{
				// Counts only sites of type 2 that are not quarantined; for example, 3 such sites
				// against a licence of 2 stops the task.
				int nbsitetlr = Convert.ToInt32(ctx.SQLReader(string.Format("SELECT COUNT(*) FROM si_site WHERE site_type = {0} and quarantaine = 0", 2)));
				if (nbsitetlr > nbsite_max) throw new LException("Protection : il y a {0} sites alors que la licence n'en autorise que {1}.", nbsitetlr, nbsite_max);

				PrestaShopWebSiteConfiguration webConfiguration = null;
				try
				{
					webConfiguration = new PrestaShopWebSiteConfiguration(ctx, _Configuration.No_Site);
					ctx.Logs.Debug("Synchronisation avec le site {0}", webConfiguration._SpecificConfig.URL);
				}
				catch (Exception ex) { throw new LException(ex, "Erreur à la lecture des paramètres du site Internet n°{0}", _Configuration.No_Site); }

				//début de la synchronisation
				LinkApi.LinkApi api = new LinkApi.LinkApi(ctx, webConfiguration, false);
				// The last argument is the logical OR of SyncClients and ImportVentes, so it is
				// true when either flag is set.
				api.Sync(ctx, _Configuration.ResyncAll, _Configuration.ExportCatalogue, _Configuration.ExportStockEtPrix, _Configuration.SyncClients, _Configuration.SyncClients | _Configuration.ImportVentes);
				// Integer division truncates, so 1999 is logged as 1.
				ctx.Logs.Info("Synchronisation terminée ({0}ko envoyés, {1}ko reçus)", api.StatsSent / 1000, api.StatsReceive / 1000);

				if (webConfiguration.Config.UsePreprod && webConfiguration.Config.PreprodURL != null && webConfiguration.Config.PreprodURL.Trim() != "" && webConfiguration.Config.PreprodURL.Trim() != "http://" && webConfiguration.Config.PreprodURL.Trim() != "https://")
				{
					LinkApi.LinkApi preprodApi = new LinkApi.LinkApi(ctx, webConfiguration, true);
					// The preproduction pass always passes false as its last argument.
					preprodApi.Sync(ctx, _Configuration.ResyncAll, _Configuration.ExportCatalogue, _Configuration.ExportStockEtPrix, _Configuration.SyncClients, false);
					ctx.Logs.Info("Synchronisation preprod terminée ({0}ko envoyés, {1}ko reçus)", preprodApi.StatsSent / 1000, preprodApi.StatsReceive / 1000);
				}

				OutArgs.IsError = false;
				OutArgs.Message = LoadPack.Translate("La synchronisation avec Prestashop s'est bien déroulée.");
			}
			catch (Exception e)
			{
				OutArgs.IsError = true;
				OutArgs.Message = LoadPack.Translate("La synchronisation avec Prestashop a fait remonter une ou plusieurs erreurs. Consultez le journal pour obtenir d'avantage d'informations.");
				ctx.Logs.Error(e);
				// Rethrowing after setting OutArgs lets the scheduler see the failure too.
				throw;
			}
			finally
			{
				ctx.Logs.Debug("Fin de la synchronisation");
			}
		}
	}

	/// <summary>
	/// Every flag defaults to true except ResyncAll.
	/// </summary>
	public class PrestaShopCronArgs : SerializableXml<PrestaShopCronArgs>
	{
		public long No_Site;
		public bool ResyncAll = false;
		public bool ExportStockEtPrix = true;
		public bool ExportCatalogue = true;
		public bool SyncClients = true;
		public bool ImportVentes = true;
	}
}
