/*
 * Shows a dialog where the user sets up an inventory preparation, then sends it to the replicator
 * as a directly invoked scheduled task. The inventory given to the constructor is kept in a field
 * until Load, when it is pushed into the embedded control together with any filter component
 * received earlier through SetContext. Confirming runs the send inside a progress treatment. On
 * success the inventory is flagged modified and a notice window is shown, and this form closes
 * once that notice reactivates it.
 */
using System;
using System.Windows.Forms;

using AvControl.Templates;
using AvForm;
using norteRo.Utilitaire.Inventaires;
using RepGestionBase;
using TemplateObjet;
using Filters;
using LienSGBDM;
using ralrifen_Systeme.Utilitaire;

namespace Inventaires
{
    public partial class Preparation : VForm
    {
		#region Variables

		/// <summary>
		/// Set only by SetContext and applied only in Preparation_Load, so SetContext has to run
		/// before the form loads for the filter to reach the control.
		/// </summary>
		private Filters.FilterComponent _FilterComponent;
        /// <summary>
        /// Until Preparation_Load copies this value in, the control keeps the blank inventory
        /// assigned by InitializeComponent.
        /// </summary>
        private Inventaire _InventaireTemps;

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the embedded control's inventory directly; the form keeps no copy of
        /// its own.
        /// </summary>
        public Inventaire Inventaire
        {
            get { return invPreparationCtrl1.Inventaire; }
            set { invPreparationCtrl1.Inventaire = value; }
        }
        #endregion

        #region Constructeurs

        public Preparation() :
            base()
        {
            this.InitializeComponent();
        }

        public Preparation(Inventaire Inventaire) :
            this()
        {
            _InventaireTemps = Inventaire;
        }

        #endregion

        #region Méthodes

        private void vButtonTemplateOK_Click(object sender, EventArgs e)
        {
            // An empty serialization from the control makes the click do nothing: no progress
            // window opens and the form stays open.
            if (this.invPreparationCtrl1.SaveToString() != "")
            {
                DesignProgress.Traitment Progress = new DesignProgress.Traitment();
                Progress.Title = LoadResources.LoadPack.Translate("Préparation de l'inventaire");


                Progress.Stats.AddStep(new ProgressStep(LoadResources.LoadPack.Translate("Démarrage de la préparation"),
                    LoadResources.LoadPack.Translate("Le programme démarre la préparation d'inventaire..."), false));

                Progress.QuietTime = 1;
                Progress.TraitmentProc += (Source, Stats) =>
                {

                    // The task is named from the translated label plus the inventory name, for
                    // example "Prépa. d'inventaire (Stock A)". The inventory travels as XML along
                    // with the current user's name.
                    CronTacheLaunchArgs Args = new CronTacheLaunchArgs(
                        LoadResources.LoadPack.Translate("Prépa. d'inventaire") + " (" + this.Inventaire.Name + ")",
                        new norteRo.PluginGestionStock().PluginName,
                        typeof(TacheCronPrepInv).FullName,
                        CronTabOptions.InvocationDirecte,
                        Inventaire.ToXml(),
                        Parametre.CurrentUser.Params.Username);

                    RepClient.RepMessage RepMsg = LienSGBDM.SGBDM.Replicateur.Send(Source, Args.GetQuery());

                    // Any answer code other than deroulement_options becomes a RepException, which
                    // reaches TraitmentComplete as Error.
                    if (RepMsg.AnswerCode != RepClient.Codes.deroulement_options)
                        throw new RepException(RepMsg);
                };

            
                Progress.TraitmentComplete += (DesignProgress.Traitment Source, Exception Error, ref bool ExceptionHandled) =>
                {
                    // Only the success path acts here; when Error is set, this form stays open.
                    if (Error == null)
                  {
                      this.Inventaire.HaveBeenModified = true;
                      //On prévient l'utilisateur que le travail a bien démarré
                      PreparationDemarree AW = new PreparationDemarree();
                      // Closing this form waits until the notice reactivates its owner, so the
                      // notice is never left without its parent.
                      AW.ApresParentReactive += new EventHandler(this.windowAlert_ApresParentReactive);
                      AW.ShowOwned(this);



                    }
                };
                Progress.BeginExecute(this);
            }
        }

        private void vButtonTemplateCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void windowAlert_ApresParentReactive(object sender, EventArgs e)
        {
            this.Close(); // On referme la fenêtre principale
        }

        private void Preparation_Load(object sender, EventArgs e)
        {
            this.Inventaire = _InventaireTemps;

           if (_FilterComponent != null)
                this.invPreparationCtrl1.SetFilterComponent(_FilterComponent);
        }

		#endregion

		#region ISetContext Membres

		public void SetContext(object data)
		{
			// Null data, or data of any other type, is ignored.
			if (data != null)
			{
				if (data is FilterComponent)
				{
					_FilterComponent = (FilterComponent)data;
					// Quarantined data is forced into the filter, with quarantines restricted,
					// whatever the caller had set.
					_FilterComponent.IncludeQuarantineDatas = Filters.Extractor.Filters.QuarantineState.Included;
					_FilterComponent.RestrictQuarantines = true;
				}
			}
		}

		#endregion
	}
}
