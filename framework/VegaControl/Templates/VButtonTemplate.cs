/*
 * Defines the standard button kinds and a button whose ButtonTemplate property sets its translated
 * caption. Several kinds share one caption: Valider and Valid, Annuler and Cancel, and the three
 * closing kinds. The caption is written only when the property is set, so a later change to Text
 * stays until the next assignment.
 */
using System.Windows.Forms;

namespace VegaControl.Templates
{
    public enum VButtonTemplateType
    {
        Valider,
        Valid,
        Annuler,
        Cancel,
        AnnulerFermer,
        Fermeture_Annuler,
        Fermer,
        Creer,
        Modifier,
        Supprimer,
        Selectionner
    }

    /// <summary>
    /// Bouton standard : son modèle lui donne son texte
    /// </summary>
    public class VButtonTemplate : VButton
    {
        private VButtonTemplateType _ButtonTemplate;

        public VButtonTemplateType ButtonTemplate
        {
            get { return _ButtonTemplate; }
            set
            {
                _ButtonTemplate = value;
                // Every enum value has a case, so each assignment replaces Text.
                switch (value)
                {
                    case VButtonTemplateType.Valider:
                    case VButtonTemplateType.Valid:
                        // The & makes the letter after it the button's access key.
                        Text = LoadResources.LoadPack.Translate("&Valider");
                        break;
                    case VButtonTemplateType.Annuler:
                    case VButtonTemplateType.Cancel:
                        Text = LoadResources.LoadPack.Translate("&Annuler");
                        break;
                    case VButtonTemplateType.AnnulerFermer:
                    case VButtonTemplateType.Fermeture_Annuler:
                    case VButtonTemplateType.Fermer:
                        Text = LoadResources.LoadPack.Translate("&Fermer");
                        break;
                    case VButtonTemplateType.Creer:
                        Text = LoadResources.LoadPack.Translate("&Créer");
                        break;
                    case VButtonTemplateType.Modifier:
                        Text = LoadResources.LoadPack.Translate("&Modifier");
                        break;
                    case VButtonTemplateType.Supprimer:
                        Text = LoadResources.LoadPack.Translate("&Supprimer");
                        break;
                    case VButtonTemplateType.Selectionner:
                        Text = LoadResources.LoadPack.Translate("&Sélectionner");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Texte d'explication
    /// </summary>
    public class VExplainations : Label
    {
        public bool ColorFix { get; set; }
    }
}
