using System.Windows.Forms;

namespace AvSaisie.Lieur
{
    /// <summary>
    /// Fin de vente NF525, appelée par la fenêtre de vente
    /// </summary>
    public interface IOVentesNF525
    {
        MetierDebit Debit { get; }

        void OuvreJournee(long noMagasin, short caisse);

        void FinVente();

        void ImpressionFacture();

        void EnvoiFacture(string email);

        void ImpressionTicketService(string libelle, System.DateTime? datePrevision);

        void SuiviService();

        void RappelReservation();

        void ListeVentes();
    }

    /// <summary>
    /// Fenêtre de vente vue du lieur NF525
    /// </summary>
    public interface IFenetreVente
    {
        Form GetForm();

        /// <summary>
        /// Impression du ticket : 0 désactivée, 1 imprimé, 2 pour les non-membres, 3 et un duplicata, 4 et une copie papier
        /// </summary>
        int Ticket { get; }

        object ControlRecherche { get; }

        void AfficheDebit(MetierDebit debit);
    }
}
