/*
 * Date builds a DateComplexe for a mode with a chosen first day of week. The tests compare its
 * CalculDateDebut and CalculDateFin, or CalculDate for DateComplexePeriode, with bounds derived
 * from DateTime.Today, trying the week-based modes for all seven week starts.
 */
using System;
using Filters.Data;
using Filters.Extractor;
using Xunit;

namespace Tests.Extensibility
{
    /// <summary>
    /// Le code lit DateTime.Now : les bornes attendues sont calculées à partir du jour de l'essai
    /// </summary>
    public class DateComplexeTests
    {
        /// <summary>
        /// premierJour is cast to DayOfWeek, so the default of 1 is Monday and 0 is Sunday.
        /// </summary>
        static DateComplexe Date(FilterDateData mode, int premierJour = 1)
        {
            return new DateComplexe { Mode = mode, PremierJourDeLaSemaine = (DayOfWeek)premierJour };
        }

        [Fact]
        public void RelativeModesGiveTheirBounds()
        {
            DateTime debutMois = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var moisDernier = Date(FilterDateData.LastMonth);
            Assert.Equal(debutMois.AddMonths(-1), moisDernier.CalculDateDebut());
            // The end of last month is one millisecond before the first of the current month; run
            // in February, that is 31 January at 23:59:59.999.
            Assert.Equal(debutMois.AddTicks(-TimeSpan.TicksPerMillisecond), moisDernier.CalculDateFin());
            Assert.Equal(debutMois.AddMonths(-1), new DateComplexePeriode { Mode = FilterDatePeriodeData.DebutMoisDer }.CalculDate());
        }

        [Fact]
        public void SameDayOfWeekModesGiveTodayAndYesterdayForEveryWeekStart()
        {
            // 0 to 6 covers every DayOfWeek value.
            for (int premierJour = 0; premierJour < 7; premierJour++)
            {
                Assert.Equal(DateTime.Today, Date(FilterDateData.CurrentDayWeek, premierJour).CalculDateDebut());
                // Only the date of the end bound is compared, so its time of day is left
                // unchecked.
                Assert.Equal(DateTime.Today, Date(FilterDateData.CurrentDayWeek, premierJour).CalculDateFin().Date);
                Assert.Equal(DateTime.Today.AddDays(-1), Date(FilterDateData.LastDayWeek, premierJour).CalculDateDebut());
                Assert.Equal(DateTime.Today.AddDays(-1), Date(FilterDateData.LastDayWeek, premierJour).CalculDateFin().Date);
                var semaine = Date(FilterDateData.CurrentWeek, premierJour);
                Assert.Equal((DayOfWeek)premierJour, semaine.CalculDateDebut().DayOfWeek);
                Assert.InRange(DateTime.Today, semaine.CalculDateDebut(), semaine.CalculDateFin());
                // The period starts this many days back. Run on a Wednesday (3) with a Monday
                // start (1), (7 + 3 - 1) % 7 = 2 days back; with a Thursday start (4), (7 + 3 - 4)
                // % 7 = 6, the previous Thursday.
                Assert.Equal(DateTime.Today.AddDays(-((7 + (int)DateTime.Today.DayOfWeek - premierJour) % 7)),
                    new DateComplexePeriode { Mode = FilterDatePeriodeData.DebutSemaine, PremierJourDeLaSemaine = (DayOfWeek)premierJour }.CalculDate());
            }
        }

        [Fact]
        public void NextTwoWeeksFollowsTheCurrentWeekForFourteenDays()
        {
            var deuxSemaines = Date(FilterDateData.NextTwoWeeks);
            Assert.Equal(Date(FilterDateData.NextWeek).CalculDateDebut(), deuxSemaines.CalculDateDebut());
            // 13 days between the start and the end date is 14 calendar days counted inclusively.
            Assert.Equal(13, (deuxSemaines.CalculDateFin().Date - deuxSemaines.CalculDateDebut()).Days);
        }

        [Fact]
        public void MonthModesGiveTheLastFirstOfThatMonth()
        {
            // The loop relies on Janvier to Decembre being consecutive enum values, which the
            // month check maps to 1 to 12.
            for (var mois = FilterDatePeriodeData.Janvier; mois <= FilterDatePeriodeData.Decembre; mois++)
            {
                DateTime reference = new DateComplexePeriode { Mode = mois }.CalculDate();
                Assert.Equal(mois - FilterDatePeriodeData.Janvier + 1, reference.Month);
                // Each month mode gives the latest first of that month up to today. Run on 10
                // March, Janvier gives 1 January of the same year and Avril gives 1 April of the
                // previous year.
                Assert.InRange(reference, DateTime.Today.AddYears(-1).AddDays(1), DateTime.Today);
            }
        }
    }
}
