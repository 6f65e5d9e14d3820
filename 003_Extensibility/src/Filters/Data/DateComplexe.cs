/*
 * Turns a date-filter setting into a concrete start and end date, and then into an SQL condition
 * or a readable sentence. The setting is a relative period such as last month or next week, a
 * custom range, no filter, or records without a date. CalculDateDebut and CalculDateFin each
 * switch on Mode, starting from the current time shifted by AnneeX years. Week-based periods go
 * through CentrageDateWeek and DebutDeLaSemaine using PremierJourDeLaSemaine. CalculFiltreSQL and
 * CalculRepresentationHumaine call both calculators and format the pair, so their output follows
 * the clock at call time. EstLeMemeQue and CopieDepuis compare and copy the same seven public
 * fields.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using RepCommon;
using logger;
using Filters.Extractor;
using TemplateObjet.API;

namespace Filters.Data
{
    public class DateComplexe : TemplateObjet.SerializableXml<DateComplexe>
    {
        /// <summary>
        /// Lower bound used as the default custom start and as both dates in NoFilter mode; it is
        /// private and never reassigned.
        /// </summary>
        private static DateTime MinDate = new DateTime(1800, 1, 1);

        #region champs

        /// <summary>
        /// Selects the branch in both date calculators and in the SQL and text builders; NoFilter
        /// and SansDate skip the date range entirely in the SQL.
        /// </summary>
        public FilterDateData Mode;

        /// <summary>
        /// When true, range filters also accept rows whose column is null: the comparison is
        /// wrapped and "OR column IS null" is appended. It has no effect for NoFilter and SansDate.
        /// </summary>
        public bool InclureQuandPasDeDate;

        /// <summary>
        /// Read only in Personalized mode; DefinirDates sets it together with the end date.
        /// </summary>
        public DateTime DatePersoDebut = MinDate;
        /// <summary>
        /// Defaults to the moment of construction; CalculDateFin later stretches whatever day it
        /// holds to its last millisecond.
        /// </summary>
        public DateTime DatePersoFin = DateTime.Now;

        /// <summary>
        /// The constructor overwrites this default. Every weekday offset below subtracts this
        /// value, so it decides which weekday counts as offset 0.
        /// </summary>
        public DayOfWeek PremierJourDeLaSemaine = DayOfWeek.Monday;

        /// <summary>
        /// Years added to the current time before each relative period is computed; for example -1
        /// gives the same period one year earlier. Custom dates and the fixed end of
        /// CurrentDayAndNext are not shifted.
        /// </summary>
        public int AnneeX = 0;

        /// <summary>
        /// WithValue keeps rows inside the range (or null rows for SansDate); any other value
        /// inverts the condition in the SQL and the wording in the text.
        /// </summary>
        public Filter.FilterMode ModeInterpretation; //La normale ou l'inverse

        #endregion

        #region Constructeurs

        public DateComplexe()
        {
            // The user setting is brought into 0..6 with (7 + x) % 7, so 7 becomes Sunday (0) and
            // -1 becomes Saturday (6); this mapping holds for inputs from -7 upward.
            PremierJourDeLaSemaine =
                (DayOfWeek)((7 + Parametre.CurrentUser.Params.LocalComportement.JourDebutSemaine) % 7);
        }
        #endregion

        #region Méthodes

        DateTime DebutDeLaSemaine(DateTime Date)
        {
            // Forwards the date and the first weekday as an int to FormatDate.DebutSemaine; the
            // week-based cases add day offsets to what it returns.
            return FormatDate.DebutSemaine(Date, (int)this.PremierJourDeLaSemaine);
        }

        /// <summary>
        /// Définit les dates de début de fin si on est en mode personalized.
        /// </summary>
        public void DefinirDates(DateTime debut, DateTime fin)
        {
            // Mode must be switched here because both calculators read the custom dates only in
            // Personalized mode.
            this.Mode = FilterDateData.Personalized;
            DatePersoDebut = debut;
            DatePersoFin = fin;
        }

        /// <summary>
        /// Calcul de la date de debut.
        /// </summary>
        /// <returns>Date pour le debut.</returns>
        public DateTime CalculDateDebut()
        {
            DateTime dateDebut;
            DateTime dateJour = DateTime.Now;

            // Every relative case starts from this year-shifted now; the time part is dropped at
            // the end through .Date.
            dateJour = dateJour.AddYears(AnneeX);

            switch (this.Mode)
            {
                case FilterDateData.NoFilter: dateDebut = MinDate; break;
                case FilterDateData.Personalized: dateDebut = this.DatePersoDebut; break;
                case FilterDateData.CurrentDay: dateDebut = dateJour; break;

                case FilterDateData.CurrentDayAndNext: dateDebut = dateJour; break;

                case FilterDateData.CurrentDayWeek:
                    {
                        // Picks today's weekday inside the year-shifted week. The centred date is
                        // shifted by AnneeX and reduced to its week start, then moved forward by
                        // today's offset from the first weekday; curDate undoes the year shift so
                        // the weekday read is today's. Example with Monday first and today a
                        // Wednesday: (7 + 3 - 1) % 7 = 2, so week start + 2, a Wednesday.
                        DateTime myDate = CentrageDateWeek(DateTime.Now);
                        myDate = myDate.AddYears(AnneeX);
                        DateTime debutSemaine = DebutDeLaSemaine(myDate);
                        DateTime curDate = dateJour.AddYears(-AnneeX);
                        dateDebut = debutSemaine.AddDays((7 + (int)curDate.DayOfWeek - (int)this.PremierJourDeLaSemaine) % 7);
                    }
                    break;
                case FilterDateData.CurrentWeek:
                    {
                        // Centre first, then shift years, then take the week start; every
                        // week-based case below repeats these three steps and differs only in the
                        // day offset added.
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        dateDebut = dateDebutSemaine;
                    }
                    break;
                case FilterDateData.CurrentMonth: dateDebut = new DateTime(dateJour.Year, dateJour.Month, 1); break;
                case FilterDateData.CurrentYear: dateDebut = new DateTime(dateJour.Year, 1, 1); break;
                case FilterDateData.Last12Month:
                    {
                        // Counts back from the first of the current month, so the range starts on
                        // the first of the same month a year earlier; Last6Month, Last3Month and
                        // Last2Month follow the same pattern with fewer months.
                        DateTime dateDebutMois = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebutMois.AddMonths(-12);
                    }
                    break;
                case FilterDateData.Last30days:
                    {
                        // Exact days back from today, not aligned on a month boundary.
                        dateDebut = dateJour.AddDays(-30);
                    }
                    break;
                case FilterDateData.Last3Week:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        // Three whole weeks before the current week start; CalculDateFin ends this
                        // range today, so the current week up to today is included too.
                        dateDebut = dateDebutSemaine.AddDays(-21);
                    }
                    break;
                case FilterDateData.Last2Week:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        dateDebut = dateDebutSemaine.AddDays(-14);
                    }
                    break;
                case FilterDateData.Last2Month:
                    {
                        DateTime dateDebutMois = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebutMois.AddMonths(-2);
                    }
                    break;
                case FilterDateData.Last3Month:
                    {
                        DateTime dateDebutMois = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebutMois.AddMonths(-3);
                    }
                    break;
                case FilterDateData.Last6Month:
                    {
                        DateTime dateDebutMois = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebutMois.AddMonths(-6);
                    }
                    break;
                // LastDay, LastDayAbsolue and CurrentDayMinus1 share this start; only the end
                // chosen in CalculDateFin tells them apart.
                case FilterDateData.LastDay: dateDebut = dateJour.AddDays(-1); break;
                case FilterDateData.LastDayAbsolue: dateDebut = dateJour.AddDays(-1); break;
                case FilterDateData.CurrentDayMinus1: dateDebut = dateJour.AddDays(-1); break;
                case FilterDateData.CurrentDayMinus2: dateDebut = dateJour.AddDays(-2); break;

                case FilterDateData.LastDayWeek:
                    {

                        // Same as CurrentDayWeek but for yesterday: the week is the one containing
                        // yesterday and the offset is yesterday's weekday. Example with Monday
                        // first and today a Monday: yesterday is Sunday, its centred week is the
                        // previous one, offset (7 + 0 - 1) % 7 = 6, giving the previous Sunday.
                        DateTime lastJour = DateTime.Now.Date;
                        //On calcul la date des safety de la semaine
                        DateTime safetyCurrentDate =
                        CentrageDateWeek(lastJour.AddDays(-1));
                        safetyCurrentDate = safetyCurrentDate.AddYears(AnneeX);
                        DateTime debutSemaine = DebutDeLaSemaine(safetyCurrentDate);
                        DateTime curDate = dateJour.AddDays(-1);
                        curDate = curDate.AddYears(-AnneeX);
                        dateDebut = debutSemaine.AddDays((7 + (int)curDate.DayOfWeek - (int)this.PremierJourDeLaSemaine) % 7);
                    }
                    break;
                case FilterDateData.LastMonth:
                    {
                        DateTime dateDebutMois = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebutMois.AddMonths(-1);
                    }
                    break;
                case FilterDateData.LastWeek:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        dateDebut = dateDebutSemaine.AddDays(-7);
                    }
                    break;
                // Uses the year-shifted year, so with AnneeX = -1 it starts two calendar years
                // back.
                case FilterDateData.LastYear: dateDebut = new DateTime(dateJour.Year - 1, 1, 1); break;
                case FilterDateData.NextWeek:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        // NextWeek and NextTwoWeeks both start one week after the current week
                        // start; their ends differ (13 and 20 days).
                        dateDebut = dateDebutSemaine.AddDays(7);
                    }
                    break;
                case FilterDateData.NextTwoWeeks:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        dateDebut = dateDebutSemaine.AddDays(7);
                    }
                    break;
                // Forward-looking month periods start today rather than at a month boundary.
                case FilterDateData.NextMonth: dateDebut = dateJour; break;
                case FilterDateData.Next3Months: dateDebut = dateJour; break;
                case FilterDateData.Next6Months: dateDebut = dateJour; break;
                case FilterDateData.Next12Months: dateDebut = dateJour; break;

                // Covers SansDate and any other value: today.
                default: dateDebut = dateJour; break;
            }

            // The start is always midnight of the chosen day.
            return dateDebut.Date;
        }

        /// <summary>
        /// Calcul de la date de fin.
        /// </summary>
        /// <returns>Date pour la fin.</returns>
        public DateTime CalculDateFin()
        {
            DateTime dateFin;
            DateTime dateJour = DateTime.Now;

            dateJour = dateJour.AddYears(AnneeX);

            switch (this.Mode)
            {
                // NoFilter yields the lower bound for both ends; CalculFiltreSQL returns before
                // using them.
                case FilterDateData.NoFilter: dateFin = MinDate; break;
                case FilterDateData.Personalized: dateFin = this.DatePersoFin; break;
                case FilterDateData.CurrentDay: dateFin = dateJour; break;
                case FilterDateData.CurrentDayAndNext:
                    {
                        // Fixed far-future end, not shifted by AnneeX.
                        dateFin = new DateTime(2999, 12, 31);
                    }
                    break;
                case FilterDateData.CurrentDayWeek:
                    {
                        DateTime myDate = CentrageDateWeek(DateTime.Now);
                        myDate = myDate.AddYears(AnneeX);
                        DateTime debutSemaine = DebutDeLaSemaine(myDate);
                        DateTime curDate = dateJour.AddYears(-AnneeX);
                        // Identical to the start computation, so start and end fall on the same
                        // day.
                        dateFin = debutSemaine.AddDays((7 + (int)curDate.DayOfWeek - (int)this.PremierJourDeLaSemaine) % 7);
                    }
                    break;
                case FilterDateData.CurrentWeek:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        // Week start + 6 is the last day of the seven-day week.
                        dateFin = dateDebutSemaine.AddDays(6);
                    }
                    break;
                case FilterDateData.CurrentMonth:
                    {
                        // First of the month, plus one month, minus one day gives the last day
                        // whatever the month's length; for example, month 2 of a leap year ends on
                        // day 29.
                        DateTime dateDebut = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebut.AddMonths(1);
                        dateFin = dateDebut.AddDays(-1);

                    }
                    break;
                case FilterDateData.CurrentYear:
                    {
                        DateTime dateDebut = new DateTime(dateJour.Year, 1, 1);
                        dateDebut = dateDebut.AddYears(1);
                        dateFin = dateDebut.AddDays(-1);
                    }
                    break;
                // All "last N" periods end today in the year-shifted calendar.
                case FilterDateData.Last12Month:
                case FilterDateData.Last6Month:
                case FilterDateData.Last3Month:
                case FilterDateData.Last2Month:
                case FilterDateData.Last30days:
                case FilterDateData.Last3Week:
                case FilterDateData.Last2Week: dateFin = dateJour; break;
                case FilterDateData.LastDay: dateFin = dateJour; break;
                // LastDayAbsolue ends yesterday, so it covers yesterday alone, while LastDay ends
                // today and covers two days.
                case FilterDateData.LastDayAbsolue: dateFin = dateJour.AddDays(-1); break;
                case FilterDateData.LastDayWeek:
                    {
                        DateTime lastJour = DateTime.Now.Date;
                        //On calcul la date des safety de la semaine
                        DateTime safetyCurrentDate =
                        CentrageDateWeek(lastJour.AddDays(-1));
                        safetyCurrentDate = safetyCurrentDate.AddYears(AnneeX);
                        DateTime debutSemaine = DebutDeLaSemaine(safetyCurrentDate);
                        DateTime curDate = dateJour.AddDays(-1);
                        curDate = curDate.AddYears(-AnneeX);
                        // Same computation as the start, so the range is that single day.
                        dateFin = debutSemaine.AddDays((7 + (int)curDate.DayOfWeek - (int)this.PremierJourDeLaSemaine) % 7);

                    }
                    break;
                case FilterDateData.LastMonth:
                    {
                        DateTime dateDebut = new DateTime(dateJour.Year, dateJour.Month, 1);
                        // The day before the first of the current month is the last day of the
                        // previous month.
                        dateFin = dateDebut.AddDays(-1);

                    }
                    break;
                case FilterDateData.LastWeek:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        // Ends the day before the current week start, so LastWeek spans week start
                        // -7 to -1.
                        dateFin = dateDebutSemaine.AddDays(-1);
                    }
                    break;
                case FilterDateData.LastYear:
                    {
                        DateTime dateDebut = new DateTime(dateJour.Year, 1, 1);
                        // The day before the first day of the shifted year is the last day of the
                        // preceding year.
                        dateFin = dateDebut.AddDays(-1);
                    }
                    break;

                case FilterDateData.CurrentDayMinus1: dateFin = dateJour.AddDays(-1); break;
                case FilterDateData.CurrentDayMinus2: dateFin = dateJour.AddDays(-2); break;
                case FilterDateData.NextWeek:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        // Ends at week start + 13, so with the start at +7 the range is exactly
                        // the following week.
                        dateFin = dateDebutSemaine.AddDays(13);
                    }
                    break;
                case FilterDateData.NextTwoWeeks:
                    {
                        dateJour = CentrageDateWeek(DateTime.Now);
                        dateJour = dateJour.AddYears(AnneeX);
                        DateTime dateDebutSemaine = DebutDeLaSemaine(dateJour);
                        // Ends at week start + 20: days 7 through 20, two full weeks.
                        dateFin = dateDebutSemaine.AddDays(20);
                    }
                    break;
                case FilterDateData.NextMonth:
                    {
                        // Adding 2 months and going back one day ends on the last day of the month
                        // after the current one. Next3Months, Next6Months and Next12Months add 4,
                        // 7 and 13 to end on the last day of the 3rd, 6th and 12th month after the
                        // current one. Example with current month 10 and 4 months: the first of
                        // month 2 next year minus one day gives the last day of month 1.
                        DateTime dateDebut = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebut.AddMonths(2);
                        dateFin = dateDebut.AddDays(-1);

                    }
                    break;
                case FilterDateData.Next3Months:
                    {
                        DateTime dateDebut = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebut.AddMonths(4);
                        dateFin = dateDebut.AddDays(-1);

                    }
                    break;
                case FilterDateData.Next6Months:
                    {
                        DateTime dateDebut = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebut.AddMonths(7);
                        dateFin = dateDebut.AddDays(-1);

                    }
                    break;
                case FilterDateData.Next12Months:
                    {
                        DateTime dateDebut = new DateTime(dateJour.Year, dateJour.Month, 1);
                        dateDebut = dateDebut.AddMonths(13);
                        dateFin = dateDebut.AddDays(-1);

                    }
                    break;
                // The default uses the current time without the AnneeX shift.
                default: dateFin = DateTime.Now; break;
            }
            //On va chercher à la fin de la journée 
            dateFin = dateFin.Date; //On force pas à minuit
            // Truncating, adding one day and subtracting one millisecond gives 23:59:59.999 of the
            // chosen day, so an inclusive upper bound covers that whole day.
            dateFin = dateFin.AddDays(1);
            dateFin = dateFin.AddMilliseconds(-1);
            return dateFin;
        }

        /// <summary>
        /// Centre la date dans la semaine en fonction du jour depart.
        /// </summary>
        /// <param name="date">Date à laquelle on veut la semaine "centrée".</param>
        /// <returns>Date centrée dans la semaine.</returns>
        DateTime CentrageDateWeek(DateTime date)
        {
            // (7 + dayOfWeek - p) % 7 is the date's offset from the week start (0..6), so
            // subtracting it lands on the first weekday. (11 - p) % 7 then moves forward to the
            // Thursday of that week for any p from 0 to 6. Example with p = 1 and a Saturday (6):
            // 3 - 5 = -2, the Thursday before.
            return date.Date.AddDays((11 - (int)this.PremierJourDeLaSemaine) % 7 - (7 + (int)date.DayOfWeek - (int)this.PremierJourDeLaSemaine) % 7);
        }

        public void CalculFiltreSQL(string champSQL, StringBuilder resultat)
        {
            DateTime dateDebut, dateFin;

            // Both dates are computed before any mode check, from the clock at this moment.
            dateDebut = CalculDateDebut();
            dateFin = CalculDateFin();

            //On désactive le filtre
            if (this.Mode == FilterDateData.NoFilter)
            {
                // Writes the literal text true and stops; no date is used.
                resultat.Append("true");
                return;
            }
            //Si c'est le mode sansDate c'est l'enfer :)
            if (this.Mode == FilterDateData.SansDate)
            {

                // SansDate ignores the range and InclureQuandPasDeDate: WithValue selects null
                // columns, and any other value selects non-null ones.
                if (this.ModeInterpretation == Filter.FilterMode.WithValue)
                    resultat.AppendFormat("{0} IS null", champSQL);
                else
                    resultat.AppendFormat("{0} IS NOT null", champSQL);

                return;
            }

            // Outer parentheses keep the whole condition, including any OR, grouped when the
            // caller joins it with other conditions.
            resultat.Append("(");

            if (this.ModeInterpretation == Filter.FilterMode.WithValue)
            {
                // Opens only when null rows are to be added; the matching ") OR ... IS null" below
                // closes it.
                if (this.InclureQuandPasDeDate)
                {
                    resultat.Append("(");
                }
                // Inclusive range. With column c and null inclusion on, the output is ((c>='S
                // 00:00:00' AND c<='E 23:59:59') OR c IS null), where S and E are FormatSQLDate
                // output. The times are fixed text, and champSQL is written into the text as
                // given.
                resultat.Append(champSQL);
                resultat.Append(">='");
                resultat.Append(RepCommon.StringSQL.FormatSQLDate(dateDebut));
                resultat.Append(" 00:00:00' AND ");
                resultat.Append(champSQL);
                resultat.Append("<=");
                resultat.Append("'");
                resultat.Append(RepCommon.StringSQL.FormatSQLDate(dateFin));
                resultat.Append(" 23:59:59'");


                if (this.InclureQuandPasDeDate)
                {
                    resultat.AppendFormat(") OR {0} IS null", champSQL);
                }


            }
            else
            {
                // Inverse range with strict comparisons: rows strictly before the start day or
                // after 23:59:59 of the end day pass. A null column fails both comparisons, so
                // null rows pass only through the optional IS null clause.
                if (this.InclureQuandPasDeDate)
                {
                    resultat.Append("(");
                }

                resultat.Append(champSQL);
                resultat.Append("<'");
                resultat.Append(RepCommon.StringSQL.FormatSQLDate(dateDebut));
                resultat.Append(" 00:00:00' OR ");
                resultat.Append(champSQL);
                resultat.Append(">'");
                resultat.Append(RepCommon.StringSQL.FormatSQLDate(dateFin));
                resultat.Append(" 23:59:59'");

                if (this.InclureQuandPasDeDate)
                {
                    resultat.AppendFormat(") OR {0} IS null", champSQL);
                }
            }
            resultat.Append(")");
        }
        public string CalculFiltreSQL(string champSQL)
        {
            // Convenience overload that builds the same text into a fresh buffer.
            StringBuilder MyRes = new StringBuilder();
            CalculFiltreSQL(champSQL, MyRes);
            return MyRes.ToString();
        }
        /// <summary>
        /// Compares all seven fields. Custom dates are compared by calendar day only, matching
        /// CopieDepuis, which stores them truncated. They are compared even when Mode is not
        /// Personalized. A null argument returns false.
        /// </summary>
        public bool EstLeMemeQue(DateComplexe autreDateComplexe)
        {
            if (autreDateComplexe == null)
            {
                return false;
            }

            //vérification que les champs de l'object corresponde
            if (autreDateComplexe.Mode != Mode)
            {
                return false;
            }

            if (autreDateComplexe.DatePersoDebut.Date != DatePersoDebut.Date)
            {
                return false;
            }

            if (autreDateComplexe.DatePersoFin.Date != DatePersoFin.Date)
            {
                return false;
            }

            if (autreDateComplexe.InclureQuandPasDeDate != InclureQuandPasDeDate)
            {
                return false;
            }

            if (autreDateComplexe.PremierJourDeLaSemaine != PremierJourDeLaSemaine)
            {
                return false;
            }
            if (autreDateComplexe.AnneeX != AnneeX)
            {
                return false;
            }
            if (autreDateComplexe.ModeInterpretation != ModeInterpretation)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computes the dates exactly as the SQL builder does and formats them with the culture's
        /// short date pattern "d".
        /// </summary>
        public string CalculRepresentationHumaine(CultureInfo renderCulture = null)
        {
            DateTime debut;
            DateTime fin;

            debut = CalculDateDebut();
            fin = CalculDateFin();

            // A null culture falls back to the thread's current culture.
            if (renderCulture == null)
            {
                renderCulture = CultureInfo.CurrentCulture;
            }

            switch (this.Mode)
            {
                // Wording for a custom range uses the two custom dates and depends on
                // ModeInterpretation.
                case FilterDateData.Personalized:
                    if (this.Mode == FilterDateData.NoFilter)
                    {
                        return "";
                    }
                    else
                        if (this.ModeInterpretation == Filter.FilterMode.WithValue)
                    {
                        return LoadResources.LoadPack.StringLangFormat
                            (renderCulture,
                            "seules les données comprises entre le {0} et le {1} (inclus) sont prises en compte",
                            debut.ToString("d", renderCulture), fin.ToString("d", renderCulture));
                    }
                    else
                    {
                        return LoadResources.LoadPack.StringLangFormat
                            (renderCulture,
                            "les données comprises entre le {0} et le {1} inclus ne sont pas prises en compte",
                             debut.ToString("d", renderCulture), fin.ToString("d", renderCulture));
                    }
                // SansDate messages take no date arguments.
                case FilterDateData.SansDate:
                    if (this.ModeInterpretation == Filter.FilterMode.WithValue)
                        return LoadResources.LoadPack.StringLangFormat(renderCulture, "Seuls les enregistrements sans date définie");
                    else
                        return LoadResources.LoadPack.StringLangFormat(renderCulture, "Seuls les enregistrements avec une date définie");
                default:
                    // NoFilter produces an empty string.
                    if (this.Mode == FilterDateData.NoFilter)
                    {
                        return "";
                    }
                    else
                        if (this.ModeInterpretation == Filter.FilterMode.WithValue)
                    {
                        // Inserts the mode's Description attribute text in lower case (LastMonth
                        // gives "le mois dernier"), followed by the computed start and end.
                        return LoadResources.LoadPack.StringLangFormat
                            (renderCulture,
                             "seules les données de «{0}» sont prises en compte (du {1} au {2})",
                             TemplateObjet.EnumDescription.ReturnDescription(this.Mode).ToLower(),
                             debut.ToString("d", renderCulture), fin.ToString("d", renderCulture));

                    }
                    else
                    {
                        return LoadResources.LoadPack.StringLangFormat
                             (renderCulture,
                             "les données de «{0}» inclus ne sont pas prises en compte (du {1} au {2})",
                              TemplateObjet.EnumDescription.ReturnDescription(this.Mode).ToLower(),
                              debut.ToString("d", renderCulture), fin.ToString("d", renderCulture));
                    }
            }

        }

        /// <summary>
        /// Copies all seven fields and truncates the custom dates to midnight, so EstLeMemeQue then
        /// returns true for the pair. A null source leaves this object unchanged.
        /// </summary>
        public void CopieDepuis(DateComplexe autreDateComplexe)
        {
            if (autreDateComplexe == null)
            {
                return;
            }
            Mode = autreDateComplexe.Mode;
            DatePersoDebut = autreDateComplexe.DatePersoDebut.Date;
            DatePersoFin = autreDateComplexe.DatePersoFin.Date;
            InclureQuandPasDeDate = autreDateComplexe.InclureQuandPasDeDate;
            PremierJourDeLaSemaine = autreDateComplexe.PremierJourDeLaSemaine;
            AnneeX = autreDateComplexe.AnneeX;
            ModeInterpretation = autreDateComplexe.ModeInterpretation;
        }
        #endregion

    }
}
