/*
 * Serial-line driver for one counter model. Each exchange sends '>' + command + two-character
 * checksum + CR, waits 100 ms, reads the reply and accepts only replies starting with 'A'. Lecture
 * asks for the total count, then walks the stored hour records in up to three passes, reads the
 * current hour, saves through Enregistre, and resets the device only when the decoded total
 * matches. MiseAlHeure then sets the device clock when it differs from the PC's minute. Every
 * exchange is tried up to three times, with a cancellation check after each try.
 */
using LoadResources;
using Port;
using RepGestionBase;
using RepMetier.MetierSage;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using TemplateObjet.API;
using logger;
using melnoZo.GestionCompter;
using norteRo.Metier;

namespace melnoZo.TypeCompter
{
    public class CCX : ACompterDirect
    {
        /// <summary>
        /// The same object as _Port, cast once so that SerialPort settings and ReadTo are
        /// reachable.
        /// </summary>
        RS232 _RS232;

        readonly string _GetHeure = "01T";
        /// <summary>
        /// Filled with hour, minute, day, month and year modulo 1000, each zero-padded to two
        /// digits.
        /// </summary>
        readonly string _SetHeure = "01H{0:00}{1:00}{2:00}{3:00}{4:00}";
        readonly string _TotalPassage = "01W";
        readonly string _LigneSuivante = "01VP";
        readonly string _FinDeLecture = "01VA";
        readonly string _HeureEnCours = "01VQ";
        readonly string _TouteLesHeure = "01VR";
        readonly string _Reset = "01Y";

        public CCX(OptionCompter OptionCompter, RepGestionBase.ContexteReplicateur ContexteReplicateur) : base(OptionCompter, ContexteReplicateur)
        {
            // Only an RS232 port is accepted; any other port type raises an error at construction.
            if (!(_Port is RS232))
            {
                throw new UEG_Exception(150995013);
            }
            _RS232 = _Port as RS232;

            _RS232.SerialPort.ReceivedBytesThreshold = 1;
            // Bounds each read to 2000 ms; a timeout is caught as TimeoutException and counts as
            // one failed try.
            _RS232.SerialPort.ReadTimeout = 2000;
        }

        /// <summary>
        /// Decodes one sensor's reading from a record string. Fields are converted with
        /// ToStringHexa at fixed offsets: year at 5, month at 8, day at 11, hour at 14, minute at
        /// 17. The sensor's four-character count starts at 20 + 4 × IdCapteur, so sensor 2 reads
        /// characters 28 to 31.
        /// </summary>
        protected override DonneeCompter DecoderDonnee(int IdCapteur, string DonneeReception, ref int Cpt)
        {
            //20 outil + NbCapteur * 4
            DonneeCompter df = new DonneeCompter();
            df.IdMachine = _OptionCompter.IdMachine;
            // A non-numeric No_Magasin makes Convert throw, which GetDonnee catches and treats as
            // a failed record.
            df.No_Magasin = Convert.ToInt64(_OptionCompter.No_Magasin);
            df.IdCapteur = IdCapteur;
            df.Date = new DateTime(2000 + DonneeReception.Substring(5, 2).ToStringHexa(), DonneeReception.Substring(8, 2).ToStringHexa(), DonneeReception.Substring(11, 2).ToStringHexa());
            df.Heure = new DateTime(df.Date.Year, df.Date.Month, df.Date.Day, DonneeReception.Substring(14, 2).ToStringHexa(), DonneeReception.Substring(17, 2).ToStringHexa(), 0);

            df.Passage = DonneeReception.Substring(20 + IdCapteur * 4, 4).ToStringHexa();

            // A zero count returns null and adds nothing to the running total.
            if (df.Passage == 0)
            {
                return null;
            }

            //Pour pouvoir annuler le reset si pas tout les info n'ont pas été recuperée
            Cpt += df.Passage;

            // The raw count was added to Cpt before the direction scaling below, so the total
            // stays comparable with GetPassage's raw figure. OptionsCapteurs is indexed by sensor
            // position.
            df.Sens = _OptionCompter.OptionsCapteurs[IdCapteur].Sens;
            if (df.Passage != 0)
            {
                // Normal halves the count with a floor of 1, so 7 gives 3 and 1 gives 1. Double
                // keeps the count as is. Inverse makes it negative, so 7 gives -7.
                switch (df.Sens)
                {
                    case MetierCompteurPassage.TSens.Normal:
                        df.Passage = Math.Abs(df.Passage / 2);
                        if (df.Passage == 0)
                            df.Passage++;
                        break;
                    case MetierCompteurPassage.TSens.Double:
                        df.Passage = Math.Abs(df.Passage);
                        break;
                    case MetierCompteurPassage.TSens.Inverse:
                        df.Passage = -Math.Abs(df.Passage);
                        break;
                }
            }

            return df;
        }

        /// <summary>
        /// A failed record read ends the current pass, and the next pass clears everything and
        /// starts over from the all-hours command. After a third failed pass, the readings gathered
        /// so far in that pass are still kept.
        /// </summary>
        protected override void Lecture()
        {
            int CptTentative = 0;
            int CptPassage = 0;

            bool Lu = true;
            bool Fin = false;

            // A total of 0 means either an empty device or three failed tries; in both cases
            // nothing is read, saved or reset.
            int NbPassage = GetPassage();
            Message(String.Format("Nb passage {0}", NbPassage));

            var Liste = new List<DonneeCompter>();
            var ListeComplete = new List<DonneeCompter>();

            if (NbPassage != 0)
            {
                for (int f = 0; f < 3; f++)
                {
                    Liste.Clear();
                    ListeComplete.Clear();
                    CptPassage = 0;
                    Fin = false;
                    Lu = true;
                    CptTentative = 0;

                    Message(String.Format("Debut {0}", f+1));
                    //On recupere toutes les donnees de toutes les heures
                    _SetCommande(_TouteLesHeure);

                    while (!Fin)
                    {
                        Fin = false;
                        // CptTentative counts records read; it is used only to limit logging to
                        // the first ten records.
                        Lu = GetDonnee(ref Fin, CptTentative, Liste, false, ref CptPassage);

                        if (!Lu)
                        {
                            break;
                        }
                        if (!Fin)
                        {
                            //Il faut passer a la suivant
                            _SetCommande(_FinDeLecture);
                            if (CptTentative < 10)
                            {
                                Message("fin");
                            }
                        }
                        CptTentative++;
                        // A record's readings are kept as soon as it is decoded; only the start of
                        // a new pass clears ListeComplete.
                        ListeComplete.AddRange(Liste);
                        Liste.Clear();
                    }
                    if (Lu)
                    {
                        break;
                    }
                }

                //On remonte juste avant pour voir si on a pas relue le meme jeu de donne
                CptTentative--;
                Fin = false;
                // Dernier switches GetDonnee to the current-hour command, whose readings and raw
                // counts join the totals.
                Lu = GetDonnee(ref Fin, CptTentative, Liste, true, ref CptPassage);

                if (!Fin)
                {
                    //Il faudra point passer a la suivante
                    _SetCommande(_FinDeLecture);
                }

                ListeComplete.AddRange(Liste);

                //on regard s'il y a mois de 15 min on doit pas attendre la prochaine heure pour reset
                var Attendre = true;
                // Attendre stays true, allowing the reset, unless the first current-hour reading
                // is at most 15 minutes old. For example, a reading stamped 10:00 checked at 10:12
                // blocks the reset.
                if (Liste.Count > 0)
                {
                    if ((DateTime.Now - Liste[0].Heure).TotalMinutes <= 15)
                    {
                        Attendre = false;
                    }
                }

                Liste.Clear();

                Message(String.Format("Liste {0}", ListeComplete.Count));

                if (ListeComplete.Count > 0)
                {
                    // Enregistre skips readings already stored with the same count, so hours read
                    // again after a skipped reset are not stored twice.
                    Enregistre(ListeComplete);
                }

                ListeComplete.Clear();
                Liste.Clear();

                //et on reset si on a n'a pas de problème de connection
                if ((NbPassage == CptPassage) &&
                    (NbPassage != 0) &&
                    Attendre)
                {
                    // Runs only when the raw counts decoded over all records, current hour
                    // included, add up exactly to the device total (e.g. 120 read against 120
                    // reported). Any mismatch leaves the data on the device for the next run.
                    _SetCommande(_Reset);
                }
            }
        }

        protected override void MiseAlHeure()
        {
            //on sync l'heure si besoin
            DateTime d = GetHeure();
            DateTime n = DateTime.Now;
            // Truncated to the minute because the device clock carries no seconds. A failed
            // GetHeure returns MinValue, which differs and so also triggers a set.
            n = new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, 0);
            if (d != n)
            {
                //On modifie l'heure
                SetHeure(DateTime.Now);
            }
        }

        /// <summary>
        /// Requests one record: the next stored one, or the current hour when Dernier is set.
        /// Non-null decoded readings are appended to List. Returns true with Fin set on a bare
        /// acknowledgement and true after a decoded record; returns false after three failed tries
        /// or when a field cannot be decoded.
        /// </summary>
        private bool GetDonnee(ref bool Fin, int Cpt, List<DonneeCompter> List, bool Dernier, ref int CptPassage)
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    if (Dernier)
                    {
                        _Port.Write(_FormatCommande(_HeureEnCours));
                    }
                    else
                    {
                        _Port.Write(_FormatCommande(_LigneSuivante));
                    }

                    Thread.Sleep(100);

                    var buffer = _RS232.SerialPort.ReadTo(13);
                    if (buffer.Count == 0 || buffer[0] != 'A')//si le premier caratere du buffer n'est pas un A
                    {
                        //si pas de reponse ou mauvaise reponse
                        Thread.Sleep(10);
                        continue;
                    }
                    buffer.RemoveAt(0);//on supprime le caractere ACK
                    if (buffer.Count == 0)
                    {
                        Fin = true;
                        return true;
                    }

                    Fin = false;

                    // A record must pass the 8-bit checksum and be 22 + 4 × NbCapteur bytes long
                    // after the acknowledgement, e.g. 30 for two sensors. Its last two bytes are
                    // dropped before conversion.
                    if (!buffer.CheckSum8() || buffer.Count != 22 + _OptionCompter.NbCapteur * 4)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    buffer.RemoveAt(buffer.Count - 1);
                    buffer.RemoveAt(buffer.Count - 1);

                    var chaine = ConvertChaine(buffer);

                    try
                    {
                        //20 outil + NbCapteur * 4
                        int Compteur = chaine.Substring(0, 4).ToStringHexa();
                        if (Cpt < 10)
                        {
                            Message(String.Format("Erreur compteur {0}", Compteur));
                        }
                    }
                    catch
                    {
                        return false;
                    }

                    for (int j = 0; j < _OptionCompter.NbCapteur; j++)
                    {
                        try
                        {
                            var df = DecoderDonnee(j, chaine, ref CptPassage);
                            if (df != null)
                            {
                                List.Add(df);
                            }
                        }
                        catch
                        {
                            // A failure in any sensor returns false immediately; readings already
                            // added for earlier sensors of this record stay in List.
                            return false;
                        }
                    }
                    //traitement OK
                    return true;
                }
                catch (System.TimeoutException)
                {
                    // Timeouts and invalid-operation errors each count as one failed try, like a
                    // bad reply.
                    continue;
                }
                catch (System.InvalidOperationException)
                {
                    continue;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    continue;
                }
                finally
                {
                    // Runs after every try, successful or not, so cancellation is checked between
                    // exchanges.
                    _ContexteReplicateur.ProgressTraitment.CancelCheck();
                }
            }
            return false;
        }

        /// <summary>
        /// The reply must pass the checksum and be 6 bytes after the acknowledgement, which leaves
        /// 4 characters for ToStringHexa once the last two bytes are removed. Returns 0 after three
        /// failed tries.
        /// </summary>
        private int GetPassage()
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    _Port.Write(_FormatCommande(_TotalPassage));

                    Thread.Sleep(100);

                    var buffer = _RS232.SerialPort.ReadTo(13);
                    if (buffer.Count == 0 || buffer[0] != 'A')//si le premier caratere du buffer n'est pas un A
                    {
                        //si pas de reponse ou mauvaise reponse
                        Thread.Sleep(10);
                        continue;
                    }
                    buffer.RemoveAt(0);//on supprime le caractere ACK

                    if (!buffer.CheckSum8() || buffer.Count != 6)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    buffer.RemoveAt(buffer.Count - 1);
                    buffer.RemoveAt(buffer.Count - 1);

                    var chaine = ConvertChaine(buffer);

                    try
                    {
                        return chaine.ToStringHexa();
                    }
                    catch
                    {
                        continue;
                    }
                }
                catch (System.TimeoutException)
                {
                    continue;
                }
                catch (System.InvalidOperationException)
                {
                    continue;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    continue;
                }
                finally
                {
                    _ContexteReplicateur.ProgressTraitment.CancelCheck();
                }
            }
            return 0;
        }

        /// <summary>
        /// The reply must be 12 bytes after the acknowledgement, leaving 10 decimal digits read as
        /// hour, minute, day, month and two-digit year at offsets 0, 2, 4, 6 and 8. For example,
        /// '14' then '30' give 14:30. An invalid value throws and is retried; after three failures
        /// the method returns MinValue.
        /// </summary>
        private DateTime GetHeure()
        {
            for (int i = 0; i < 3; i++)
            {
                //Obtenir l'heure de la machine 20 caractere
                try
                {
                    _Port.Write(_FormatCommande(_GetHeure));

                    Thread.Sleep(100);

                    var buffer = _RS232.SerialPort.ReadTo(13);
                    if (buffer.Count == 0 || buffer[0] != 'A')//si le premier caratere du buffer n'est pas un A
                    {
                        //si pas de reponse ou mauvaise reponse
                        Thread.Sleep(10);
                        continue;
                    }
                    buffer.RemoveAt(0);//on supprime le caractere ACK

                    if (!buffer.CheckSum8() || buffer.Count != 12)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    buffer.RemoveAt(buffer.Count - 1);
                    buffer.RemoveAt(buffer.Count - 1);

                    var chaine = ConvertChaine(buffer);

                    try
                    {
                        return new DateTime(Convert.ToInt32(chaine.Substring(8, 2)) + 2000, Convert.ToInt32(chaine.Substring(6, 2)), Convert.ToInt32(chaine.Substring(4, 2)), Convert.ToInt32(chaine.Substring(0, 2)), Convert.ToInt32(chaine.Substring(2, 2)), 0);
                    }
                    catch
                    {
                        continue;
                    }
                }
                catch (System.TimeoutException)
                {
                    continue;
                }
                catch (System.InvalidOperationException)
                {
                    continue;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    continue;
                }
                finally
                {
                    _ContexteReplicateur.ProgressTraitment.CancelCheck();
                }
            }
            return DateTime.MinValue;
        }

        private void SetHeure(DateTime Heure)
        {
            // The year is sent modulo 1000, so 2024 becomes 24, padded to two digits by the
            // format.
            _SetCommande(String.Format(_SetHeure, Heure.Hour, Heure.Minute, Heure.Day, Heure.Month, Heure.Year % 1000));
        }

        /// <summary>
        /// Sends a command and accepts any reply starting with 'A'. After three failed tries it
        /// returns without reporting anything to the caller.
        /// </summary>
        private void _SetCommande(string Commande)
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    _Port.Write(_FormatCommande(Commande));

                    Thread.Sleep(100);

                    var Buffer = _RS232.SerialPort.ReadTo(13);
                    if (Buffer.Count == 0 || Buffer[0] != 'A')//si le premier caratere du buffer n'est pas un A
                    {
                        //si pas de reponse ou mauvaise reponse
                        Thread.Sleep(10);
                        continue;
                    }
                    break;
                }
                catch (System.TimeoutException)
                {
                    continue;
                }
                catch (System.InvalidOperationException)
                {
                    continue;
                }
                catch (System.Threading.ThreadAbortException)
                {
                    continue;
                }
                finally
                {
                    _ContexteReplicateur.ProgressTraitment.CancelCheck();
                }
            }
        }

        string _FormatCommande(string Commande)
        {
            // Appends the command's 8-bit checksum, formatted by ToHexa2, between the command and
            // the carriage return.
            return ">" + Commande + Commande.CheckSum8().ToHexa2() + "\r";
        }

        /// <summary>
        /// Decodes the bytes with ASCIIEncoding, under which any byte above 0x7F becomes '?', and
        /// joins the characters into one string.
        /// </summary>
        public static string ConvertChaine(List<byte> ListeB)
        {
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            char[] conv = enc.GetChars(ListeB.ToArray());
            string Chaine = "";
            foreach (var l in conv)
            {
                Chaine += l;
            }
            return Chaine;
        }
    }
}
