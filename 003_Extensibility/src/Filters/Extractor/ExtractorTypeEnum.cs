using System;
using System.ComponentModel;
using System.Xml.Serialization;
using RepCommon;
using logger;
using TemplateObjet;

namespace Filters.Extractor
{
    /// <summary>
    /// DecimalFilter saves the mode as its member name and reads it back with Enum.Parse. Renaming
    /// a member therefore stops saved filters from loading, while changing member order does not.
    /// Only the names are stored; Description holds the label shown to users. Superieur and
    /// Inferieur are inclusive bounds taken from Minimum and Maximum. Superieur0 and Inferieur0 are
    /// strict comparisons with zero.
    /// </summary>
    public enum FilterNumData
    {
        /// <summary>
        /// No filter
        /// </summary>
        [Description("Aucun filtre")]
        NoFilter,

        /// <summary>
        /// Range int
        /// </summary>
        [Description("Intervalle")]
        Intervalle,

        /// <summary>
        /// Superior
        /// </summary>
        [Description("Supérieur ou égal")]
        Superieur,

        /// <summary>
        /// Lower
        /// </summary>
        [Description("Inférieur ou égal")]
        Inferieur,

        /// <summary>
        /// Greater than O
        /// </summary>
        [Description("Supérieur à zéro")]
        Superieur0,
        /// <summary>
        /// Lower than zéro
        /// </summary>
        [Description("Inférieur à zéro")]
        Inferieur0


    }
    /// <summary>
    /// Describe how filter date 
    /// </summary>
    public enum FilterDateData
    {
        /// <summary>
        /// No filter
        /// </summary>
        [Description("Aucun filtre")]
        NoFilter,
        /// <summary>
        /// Pre filter on a range 
        /// </summary>
        [Description("Intervalle personnalisé")]
        Personalized,
        /// <summary>
        /// Last year
        /// </summary>
        [Description("L'année dernière")]
        LastYear,
        /// <summary>
        /// Last month
        /// </summary>
        [Description("Le mois dernier")]
        LastMonth,
        /// <summary>
        /// Last week
        /// </summary>
        [Description("La semaine dernière")]
        LastWeek,

        /// <summary>
        /// Day before yesterday
        /// </summary>
        [Description("Avant-veille")]
        CurrentDayMinus2,
        /// <summary>
        /// Yesterday
        /// </summary>
        [Description("Veille")]
        CurrentDayMinus1,
        /// <summary>
        /// Current day
        /// </summary>
        [Description("Aujourd'hui")]
        CurrentDay,
        /// <summary>
        /// Current week
        /// </summary>
        [Description("Cette semaine")]
        CurrentWeek,
        /// <summary>
        /// Current month
        /// </summary>
        [Description("Ce mois-ci")]
        CurrentMonth,
        /// <summary>
        /// Current Year
        /// </summary>
        [Description("Cette année")]
        CurrentYear,
        /// <summary>
        /// Last 12 last month
        /// </summary>
        [Description("Douze derniers mois")]
        Last12Month,

        /// <summary>
        /// Last 6 month
        /// </summary>
        [Description("Six derniers mois")]
        Last6Month,
        /// <summary>
        /// Last 3 month
        /// </summary>
        [Description("Trois derniers mois")]
        Last3Month,
        /// <summary>
        /// Last 2 month
        /// </summary>
        [Description("Deux derniers mois")]
        Last2Month,
        /// <summary>
        /// Last 30 days
        /// </summary>
        [Description("30 derniers jours")]
        Last30days,
        /// <summary>
        /// Last 3 weeks
        /// </summary>
        [Description("Trois dernières semaines")]
        Last3Week,
        /// <summary>
        /// Last 2 weeks
        /// </summary>
        [Description("Deux dernières semaines")]
        Last2Week,
        /// <summary>
        /// D-1 and today
        /// </summary>
        [Description("Hier et aujourd'hui")]
        LastDay,
        /// <summary>
        /// Next week
        /// </summary>
        [Description("Prochaine semaine")]
        NextWeek,
        /// <summary>
        /// Next two weeks
        /// </summary>
        [Description("15 prochains jours")]
        NextTwoWeeks,
        /// <summary>
        /// Next month
        /// </summary>
        [Description("Prochain mois")]
        NextMonth,
        /// <summary>
        /// Next 3 months
        /// </summary>
        [Description("Trois prochains mois")]
        Next3Months,
        /// <summary>
        /// Next 6 months
        /// </summary>
        [Description("Six prochains mois")]
        Next6Months,
        /// <summary>
        /// Next 12 months
        /// </summary>
        [Description("Douze prochains mois")]
        Next12Months,

        /// <summary>
        /// Sma day of the current week
        /// </summary>
        [Description("Aujourd'hui ou même jour de la semaine")]
        CurrentDayWeek,

        /// <summary>
        /// Same day of the previous week
        /// </summary>
        [Description("Hier ou même jour de la semaine")]
        LastDayWeek,

        /// <summary>
        /// Hier absolue
        /// </summary>
        [Description("Hier")]
        LastDayAbsolue,

        /// <summary>
        /// Aujourd'hui et après. Ne prend pas à partir d'un jour x, mais prend tout ce qui est au dessus de aujourd'hui
        /// </summary>
        [Description("Aujourd'hui et plus tard")]
        CurrentDayAndNext,

        /// <summary>
        /// Seulement les enregistrements sans date renseignée
        /// </summary>
        [Description("Sans aucune date")]
        SansDate,
        
    }


    /// <summary>
    /// NoFilter is the first member, so it is the value of any unset field of this type.
    /// </summary>
    public enum FilterTimeData
    {
        /// <summary>
        /// Aucun filtre
        /// </summary>
        [Description("Aucun filtre")]
        NoFilter,
        /// <summary>
        /// Intervalle personnalisé
        /// </summary>
        [Description("Intervalle personnalisé")]
        Personalized,

        /// <summary>
        /// Matin
        /// </summary>
        [Description("Matinée")]
        Matin,
        /// <summary>
        /// Après-midi
        /// </summary>
        [Description("l'après midi")]
        ApreMidi,
    }


    /// <summary>
    /// CalculDate has a case for every member. A member added without a case falls to its default
    /// branch and resolves to today shifted by AnneeX, at midnight. NoFilter comes first, so it is
    /// the Mode of a newly built DateComplexePeriode, whose Mode field has no initializer.
    /// ACeMatin, DebutSemaine, DebutMois and DebutMoisDer are all taken from today after the AnneeX
    /// shift. The month members from Fevrier to Decembre resolve to the 1st of that month in the
    /// current year, or in the previous year when the month has not started yet. Example: in May,
    /// Mars gives 1 March this year and Juin gives 1 June last year. The label of each member
    /// describes the value shown to users, not the SQL comparison; that comparison comes from
    /// ModeInterpretation.
    /// </summary>
    public enum FilterDatePeriodeData
    {
        /// <summary>
        /// Aucun filtre
        /// </summary>
        [Description("Aucun filtre")]
        NoFilter,
        /// <summary>
        /// Intervalle personnalisé
        /// </summary>
        [Description("Intervalle personnalisé")]
        Personalized,
        /// <summary>
        /// A ce matin
        /// </summary>
        [Description("A ce matin")]
        ACeMatin,
        /// <summary>
        /// En début de semaine
        /// </summary>
        [Description("En début de semaine")]
        DebutSemaine,
        /// <summary>
        /// En début du mois
        /// </summary>
        [Description("En début du mois")]
        DebutMois,
        /// <summary>
        /// En début du mois dernier
        /// </summary>
        [Description("En début du mois dernier")]
        DebutMoisDer,

        ///<summary>
        ///Janvier
        ///</summary>
        [Description("01 Janvier (Valorisation au 1er au matin du dernier mois de Janvier passé)")]
        Janvier,
        ///<summary>
        ///Février
        ///</summary>
        [Description("02 Février (Valorisation au 1er au matin du dernier mois de Février passé)")]
        Fevrier,

        ///<summary>
        ///Mars
        ///</summary>
        [Description("03 Mars (Valorisation au 1er au matin du dernier mois de Mars passé)")]
        Mars,

        ///<summary>
        ///Avril
        ///</summary>
        [Description("04 Avril (Valorisation au 1er au matin du dernier mois de Avril passé)")]
        Avril,

        ///<summary>
        ///Mai
        ///</summary>
        [Description("05 Mai (Valorisation au 1er au matin du dernier mois de Mai passé)")]
        Mai,

        ///<summary>
        ///Juin
        ///</summary>
        [Description("06 Juin (Valorisation au 1er au matin du dernier mois de Juin passé)")]
        Juin,

        ///<summary>
        ///Juillet
        ///</summary>
        [Description("07 Juillet (Valorisation au 1er au matin du dernier mois de Juillet passé)")]
        Juillet,

        ///<summary>
        ///Août
        ///</summary>
        [Description("08 Août (Valorisation au 1er au matin du dernier mois de Août passé)")]
        Aout,

        ///<summary>
        ///Septembre
        ///</summary>
        [Description("09 Septembre (Valorisation au 1er au matin du dernier mois de Septembre passé)")]
        Septembre,

        ///<summary>
        ///Octobre
        ///</summary>
        [Description("10 Octobre (Valorisation au 1er au matin du dernier mois de Octobre passé)")]
        Octobre,

        ///<summary>
        ///Novembre
        ///</summary>
        [Description("11 Novembre (Valorisation au 1er au matin du dernier mois de Novembre passé)")]
        Novembre,

        ///<summary>
        ///Décembre
        ///</summary>
        [Description("12 Décembre (Valorisation au 1er au matin du dernier mois de Décembre passé)")]
        Decembre
    }
}
