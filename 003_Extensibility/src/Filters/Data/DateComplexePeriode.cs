using System;
using System.Text;

using TemplateObjet.SerializableRessouces;
using LoadResources;
using RepCommon;


namespace Filters.Data
{
    /// <summary>
    /// Represente le filtre pour du temps dont la borne est en fonction de la date du jour
    /// Ex: le filtre represente les saisies du mois précedent ou du jour meme.
    /// </summary>  
    public class DateComplexePeriode : TemplateObjet.SerializableXml<DateComplexePeriode>
    {
        /// <summary>
        /// Mode choisit pour la periode
        /// </summary>
        public Extractor.FilterDatePeriodeData Mode;

        /// <summary>
        /// Exprime en annee l'interval mini, Ex: AnneeX = -1 représente le filtre de l'année derniere, 
        /// AnneeX = +1 représente l'année prochaine, AnneeX = 0 représente l'année actuelle.
        /// </summary>
        public int AnneeX = 0;

        /// <summary>
        ///  Definit le mode de filtration pour l'interpretation de la date 
        ///  calculé en fonction de "Mode"
        /// </summary>
        public Extractor.Filter.FilterMode ModeInterpretation = Extractor.Filter.FilterMode.Inclusion;



        /// <summary>
        /// Retourne la date du début de semaine de la semaine en cours en fonction
        /// du premier jour choisi
        /// </summary>
        /// <param name="Date">Date de talon à partir du quel ont veut savoir les limites
        /// de la semaine</param>
        /// <returns></returns>
        private DateTime DebutDeLaSemaine(DateTime Date)
        {
            // Walks back one day at a time, at most six steps, to the latest
            // PremierJourDeLaSemaine on or before Date. The time of day is kept. For example, with
            // a Monday start, a Thursday goes back 3 days.
            DateTime resu = Date;
            while (resu.DayOfWeek != PremierJourDeLaSemaine)
            {
                resu = resu.AddDays(-1);
            }
            return resu;
        }

        /// <summary>
        /// Raffraichit la date en determinant le bon jour
        /// pour le premier jour de la semaine
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime CentrageDateWeek(DateTime date)
        {
            // Moves date to the Thursday of the week that begins on PremierJourDeLaSemaine, with
            // the time removed. The offset is based on today's weekday, not on the weekday of
            // date, so the result is only that Thursday when date is today.
            DateTime maDate = DateTime.Now;
            if (maDate.DayOfWeek < PremierJourDeLaSemaine)
            {
                maDate = date.Date;
                // Branch for weekdays that come before the week's first day in DayOfWeek order.
                // Example: Monday start, today Sunday (0 < 1): (11-1)%7 - 7 - 0 + 1 = -3, which
                // lands on the previous Thursday.
                return maDate.AddDays((11 - (int)PremierJourDeLaSemaine) % 7 - 7 - (int)DateTime.Now.DayOfWeek + (int)PremierJourDeLaSemaine);
            }
            else
            {
                maDate = date.Date;
                // Example: Monday start, today Monday: 3 - 1 + 1 = +3, which lands on Thursday.
                // For every first day from Sunday to Saturday the target weekday works out to
                // Thursday.
                return maDate.AddDays((11 - (int)PremierJourDeLaSemaine) % 7 - (int)DateTime.Now.DayOfWeek + (int)PremierJourDeLaSemaine);
            }
        }























        /// <summary>
        /// Definit le mode de filtration choisit sur une date
        /// </summary>
        /// <param name="Date">Date representative du mode choisit</param> 
        public void DefinirDates(DateTime Date)
        {
            // Mode is forced to Personalized because only that mode reads DatePerso.
            Mode = Extractor.FilterDatePeriodeData.Personalized;
            DatePerso = Date;
        }

        /// <summary>
        /// Calcul la date reference
        /// </summary>
        public DateTime CalculDate()
        {
            DateTime Aujourdhui = DateTime.Now;
            // AnneeX shifts today by whole years before any mode is applied. AddYears turns 29
            // February into 28 February when the target year is not a leap year. NoFilter and
            // Personalized ignore this shift.
            Aujourdhui = Aujourdhui.AddYears(AnneeX);

            DateTime DateReference;


            switch (Mode)
            {
                case Extractor.FilterDatePeriodeData.NoFilter:
                    // MinDate is the fixed lower bound used when there is no filter.
                    DateReference = MinDate;
                    break;

                case Extractor.FilterDatePeriodeData.Personalized:
                    DateReference = DatePerso;
                    break;


                case Extractor.FilterDatePeriodeData.ACeMatin:
                    DateReference = Aujourdhui.Date;
                    break;

                case Extractor.FilterDatePeriodeData.DebutSemaine:
                    // The shifted value from above is discarded here. The Thursday is taken from
                    // Now, shifted by AnneeX, and only then walked back, so the result always
                    // falls on PremierJourDeLaSemaine even after the year shift.
                    Aujourdhui = CentrageDateWeek(DateTime.Now);
                    Aujourdhui = Aujourdhui.AddYears(AnneeX);
                    DateReference = DebutDeLaSemaine(Aujourdhui);
                    break;

                case Extractor.FilterDatePeriodeData.DebutMois:
                    DateReference = new DateTime(Aujourdhui.Year, Aujourdhui.Month, 1);
                    break;

                case Extractor.FilterDatePeriodeData.DebutMoisDer:
                    DateTime premierDuMois = new DateTime(Aujourdhui.Year, Aujourdhui.Month, 1);
                    // Stepping back one month from day 1 always gives a valid date, including
                    // across January.
                    DateReference = premierDuMois.AddMonths(-1);
                    break;

                case Extractor.FilterDatePeriodeData.Janvier:
                    premierDuMois = new DateTime(Aujourdhui.Year, 1, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 1) < 0) ? 1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Fevrier:
                    premierDuMois = new DateTime(Aujourdhui.Year, 2, 1);
                    // From Fevrier to Decembre: the 1st of that month this year, or last year if
                    // the month has not begun yet. Example: in March, Mars gives 1 March this year
                    // and Avril gives 1 April last year.
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 2) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Mars:
                    premierDuMois = new DateTime(Aujourdhui.Year, 3, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 3) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Avril:
                    premierDuMois = new DateTime(Aujourdhui.Year, 4, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 4) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Mai:
                    premierDuMois = new DateTime(Aujourdhui.Year, 5, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 5) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Juin:
                    premierDuMois = new DateTime(Aujourdhui.Year, 6, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 6) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Juillet:
                    premierDuMois = new DateTime(Aujourdhui.Year, 7, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 7) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Aout:
                    premierDuMois = new DateTime(Aujourdhui.Year, 8, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 8) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Septembre:
                    premierDuMois = new DateTime(Aujourdhui.Year, 9, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 9) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Octobre:
                    premierDuMois = new DateTime(Aujourdhui.Year, 10, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 10) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Novembre:
                    premierDuMois = new DateTime(Aujourdhui.Year, 11, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 11) < 0) ? -1 : 0);
                    break;

                case Extractor.FilterDatePeriodeData.Decembre:
                    premierDuMois = new DateTime(Aujourdhui.Year, 12, 1);
                    DateReference = premierDuMois.AddYears(((Aujourdhui.Month - 12) < 0) ? -1 : 0);
                    break;

                default:
                    // A mode without a case resolves to the shifted current time. The time part is
                    // removed on return.
                    DateReference = Aujourdhui;
                    break;
            }

            // Every mode yields midnight, which matches the " 00:00:00" appended in the SQL.
            return DateReference.Date;
        }

        /// <summary>   
        /// def une data si vide alors les date sont en ecran   
        /// </summary>
        /// <param name="champSQL">Nom du champs à comparer avec la date résolue</param>
        /// <returns>representation SQL de la période et de son mode</returns>
        public void CalculFiltreSQL(string champSQL, StringBuilder resultat)
        {
            DateTime DateReference = CalculDate();

            // With no field name, only the quoted date literal is produced, with no comparison.
            // NoFilter then yields DateTime.MaxValue instead of MinDate.
            if (champSQL == null)
            {
                if (Mode == Extractor.FilterDatePeriodeData.NoFilter)
                {
                    resultat.Append("'" + StringSQL.FormatSQLDate(DateTime.MaxValue) + "'");
                }
                else
                {
                    resultat.Append("'" + StringSQL.FormatSQLDate(DateReference) + "'");
                }
                return;
            }


            if (Mode == Extractor.FilterDatePeriodeData.NoFilter)
            {
                // A constant "true" lets the caller combine this condition with others unchanged.
                resultat.Append("true");
                return;
            }


            resultat.Append("(");
            // Inclusion keeps rows from the reference midnight onward. Any other mode keeps rows
            // strictly before it. Example: reference day D with Inclusion gives champ >= 'D
            // 00:00:00'.
            if (ModeInterpretation == Extractor.Filter.FilterMode.Inclusion)
            {
                resultat.Append(champSQL);
                resultat.Append(">='");
                resultat.Append(StringSQL.FormatSQLDate(DateReference));
                resultat.Append(" 00:00:00' ");
            }
            else
            {
                resultat.Append(champSQL);
                resultat.Append("<'");
                resultat.Append(StringSQL.FormatSQLDate(DateReference));
                resultat.Append(" 00:00:00' ");
            }
            resultat.Append(")");
        }

        public string CalculFiltreSQL(string champSQL)
        {
            StringBuilder resultat = new StringBuilder();
            CalculFiltreSQL(champSQL, resultat);
            return resultat.ToString();
        }

        /// <summary>
        /// Compares the settings, not the computed dates, so two periods are equal even when
        /// evaluated on different days.
        /// </summary>
        public bool EstLeMemeQue(DateComplexePeriode autreDateComplexePeriode)
        {
            if (autreDateComplexePeriode == null) return false;
            if (autreDateComplexePeriode.Mode != Mode) return false;
            // Only the date part of DatePerso counts, which matches CopieDepuis storing DatePerso
            // truncated.
            if (autreDateComplexePeriode.DatePerso.Date != DatePerso.Date) return false;
            if (autreDateComplexePeriode.PremierJourDeLaSemaine != PremierJourDeLaSemaine) return false;
            if (autreDateComplexePeriode.AnneeX != AnneeX) return false;
            if (autreDateComplexePeriode.ModeInterpretation != ModeInterpretation) return false;

            return true;
        }

        public string CalculRepresentationHumaine(System.Globalization.CultureInfo renderCulture = null)
        {
            DateTime DateReference = CalculDate();
            if (renderCulture == null) renderCulture = System.Globalization.CultureInfo.CurrentCulture;

            // NoFilter has no text. CalculDate still runs first, so an invalid state still throws
            // here.
            if (Mode == Extractor.FilterDatePeriodeData.NoFilter) return "";


            // The French template is the translation key. The date uses the short date pattern of
            // renderCulture.
            return LoadPack.StringLangFormat(renderCulture, "La date de référence est le {0} au matin", DateReference.ToString("d", renderCulture));
        }

        /// <summary>
        /// Copie les parametre d'un autre objet DateComplexePeriode dans l'instance courante
        /// </summary>
        /// <param name="autreDateComplexePeriode"></param>
        public void CopieDepuis(DateComplexePeriode autreDateComplexePeriode)
        {
            if (autreDateComplexePeriode == null) return;
            this.Mode = autreDateComplexePeriode.Mode;
            this.DatePerso = autreDateComplexePeriode.DatePerso.Date;
            this.PremierJourDeLaSemaine = autreDateComplexePeriode.PremierJourDeLaSemaine;
            this.AnneeX = autreDateComplexePeriode.AnneeX;
            this.ModeInterpretation = autreDateComplexePeriode.ModeInterpretation;
        }

        /// <summary>  
        /// Parametre pour ajuster le filtre  
        /// </summary>
        public DateTime DatePerso = DateTime.Now;

        /// <summary>
        /// Used by DebutSemaine and compared by EstLeMemeQue. The default week starts on Monday.
        /// </summary>
        public DayOfWeek PremierJourDeLaSemaine = DayOfWeek.Monday;

        /// <summary>
        /// Constructeur
        /// </summary> 
        public DateComplexePeriode()
        {
        }

        /// <summary>
        /// Date initiale de filtration
        /// </summary>
        static private DateTime MinDate = new DateTime(1800, 01, 01);
    }
}
