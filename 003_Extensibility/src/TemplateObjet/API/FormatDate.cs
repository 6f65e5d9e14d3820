using System;

namespace TemplateObjet.API
{
    public static class FormatDate
    {
        /// <summary>
        /// Premier jour de la semaine contenant la date (premierJourDeLaSemaine : 0 dimanche ... 6 samedi)
        /// </summary>
        public static DateTime DebutSemaine(DateTime date, int premierJourDeLaSemaine)
        {
            // Steps back one day at a time, at most 6 steps, and keeps the time of day. Example: a
            // Wednesday with 1 (Monday) gives the date two days earlier; a Monday gives itself.
            while ((int)date.DayOfWeek != premierJourDeLaSemaine)
                date = date.AddDays(-1);
            return date;
        }
    }
}
