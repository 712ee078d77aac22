/*
 * Static helper that writes status text, a feedback log box, a progress bar and a log file. The
 * controls are registered through the Set methods, and until then most methods simply return. Only
 * Status(string) and FeedBack(string, ZeitStempel) marshal to the UI thread; the other members
 * touch controls directly. Remaining-time estimates need RestZeitStartJetzt before
 * RestZeitAngeben, and logging needs LogStarten before Log and LogSchliessen.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace ZalneTec
    {
    public class FeedBacker
        {
        private delegate void SichererRufDelegat(string t, ZeitStempel z);
        private delegate void SichererRufDelegat2(string t);

        /// <summary>
        /// Time of the last update made through RestZeitAngebenSlow.
        /// </summary>
        private static System.DateTime restzeitU = System.DateTime.Now;
        /// <summary>
        /// Start of the current remaining-time measurement, set by RestZeitStartJetzt.
        /// </summary>
        private static System.DateTime RZS;

        private static TextBox F;
        private static TextBox S;
        private static ProgressBar SB;
        private static TextWriter SCH;

        /// <summary>
        /// Index into tickerT, cycling through 0 to 3 for the spinner symbol.
        /// </summary>
        private static int tickerZ = 0;
        private static string[] tickerT = new string[] { "-", @"/", "|", @"\" };
        private static System.DateTime tickerU = System.DateTime.Now;

        public FeedBacker()
            {


            }
        #region Pausieraktionen
        public static void MachPause(int ms, bool w)
            // aktiv: Pausieren wird gezählt
            {
            // The busy loop keeps calling DoEvents, so the UI stays responsive for the whole pause
            // at the cost of CPU time.
            if (w)
                {
                System.DateTime startzeit = System.DateTime.Now;
                while ((System.DateTime.Now - startzeit).TotalMilliseconds <= ms)
                    {
                    Application.DoEvents();
                    }
                }
            // passiv: Das Programm liefert seinen verbleibende Pausenzeit an das Betriebssystem zurück.
            // Damit hat das Betriebssystem die Möglichkeit, CPU-Zeit anderen Anwendungen zuzuweisen.
            // Aber: Diverse Animationen bleiben stehen
            else
                {
                Thread.Sleep(ms);
                Application.DoEvents();
                }
            }
        #endregion
        #region Restzeitangabe
        public static void RestZeitStartJetzt()
            {
            RZS = System.DateTime.Now;
            }
        /// <summary>
        /// Updates at most once every s seconds. The first call updates only if s seconds have
        /// passed since the class was initialised.
        /// </summary>
        public static void RestZeitAngebenSlow(string h, double f, RestZeitAngabe a, double s)
            {
            if ((System.DateTime.Now - restzeitU).TotalSeconds >= s)
                {
                RestZeitAngeben(h, f, a);
                restzeitU = System.DateTime.Now;
                }
            }
        /// <summary>
        /// Remaining time is extrapolated linearly from the share f done so far: f = 0.25 after 30
        /// s gives (0.75/0.25)*30 = 90 s. Below 0.5 % done, only "..." is shown, which avoids
        /// extreme estimates and division by zero.
        /// </summary>
        public static void RestZeitAngeben(string h, double f, RestZeitAngabe a)
            {
            string t = h;
            if (f < (1.0 / 200.0))
                S.Text = t + "...";
            else
                {
                TimeSpan Δ = System.DateTime.Now - RZS;
                double r = ((1.0 - f) / f) * Δ.TotalSeconds;
                t = t + Zeit(r, a);
                S.Text = t;
                }
            }
        public enum RestZeitAngabe { Exakt, Grob, Prosa, Kurz }

        private static string Zeit(double s, RestZeitAngabe a)
            {
            string t = "";
            // Infinity or NaN can arise from the extrapolation and shows as "...".
            if (Double.IsInfinity(s) || Double.IsNaN(s))
                return "...";
            else
                {
                if (a == RestZeitAngabe.Exakt)
                    {

                    // Exakt strips whole days, hours and minutes in turn: 3725 s becomes "1
                    // Stunden 2 Minuten 5 Sekunden".
                    if (s >= 24 * 60 * 60) { t += ((int)(s / 60.0 / 60.0 / 24.0)).ToString() + " Tage "; s -= (int)(s / 60.0 / 60.0 / 24.0) * 60 * 60 * 24; }
                    if (s >= 60 * 60) { t += ((int)(s / 60.0 / 60.0)).ToString() + " Stunden "; s -= (int)(s / 60.0 / 60.0) * 60 * 60; }
                    if (s >= 60) { t += ((int)(s / 60.0)).ToString() + " Minuten "; s -= (int)(s / 60.0) * 60; }
                    t = t + ((int)s).ToString() + " Sekunden";
                    }

                if (a == RestZeitAngabe.Kurz)
                    {

                    if (s >= 24 * 60 * 60) { t += ((int)(s / 60.0 / 60.0 / 24.0)).ToString() + "d "; s -= (int)(s / 60.0 / 60.0 / 24.0) * 60 * 60 * 24; }
                    // Kurz always shows hours, minutes and seconds with two digits: 3725 s becomes
                    // "01:02:05".
                    t = t + ((int)(s / 60.0 / 60.0)).ToString("00") + ":"; s -= (int)(s / 60.0 / 60.0) * 60 * 60;
                    t = t + ((int)(s / 60.0)).ToString("00") + ":"; s -= (int)(s / 60.0) * 60;
                    t = t + ((int)s).ToString("00");

                    }
                if (a == RestZeitAngabe.Grob)
                    {
                    if (s >= 24 * 60 * 60) t = "über " + ((int)(s / 60.0 / 60.0 / 24.0)).ToString() + " Tage";
                    else if (s >= 60 * 60) t = "über " + ((int)(s / 60.0 / 60.0)).ToString() + " Stunden";
                    else if (s >= 60) t = "über " + ((int)(s / 60.0)).ToString() + " Minuten";
                    else t = "etwa " + ((int)(s / 10.0) * 10 + 10).ToString() + " Sekunden";
                    }
                if (a == RestZeitAngabe.Prosa)
                    {
                    if (s >= 24 * 60 * 60) t = "heute wird das nichts mehr";
                    else if (s >= 2 * 60 * 60) t = "mehrere Stunden";
                    else if (s >= 1 * 60 * 60) t = "mehr als eine Stunde";
                    else if (s >= 30 * 60) t = "mehr als eine halbe Stunde";
                    else if (s >= 1 * 60) t = "ein paar Minuten";
                    else if (s >= 30) t = "ein Minütchen";
                    else t = "wenige Sekunden";
                    }

                return t;
                }
            }
        #endregion
        #region Log-Aktionen
        /// <summary>
        /// Does nothing if the folder does not exist. Otherwise it creates a file named
        /// year-month-day_hour-minute-second_Log.txt in that folder and writes a first line.
        /// </summary>
        public static void LogStarten(string ordner)
            {
            if(!Directory.Exists(ordner))    
                return;
            string pfad = ordner;
            if(!pfad.EndsWith(Path.DirectorySeparatorChar.ToString()))
                pfad+=Path.DirectorySeparatorChar;
            pfad += System.DateTime.Today.Year.ToString() + "-" + System.DateTime.Today.Month.ToString(@"00") + "-" + System.DateTime.Today.Day.ToString(@"00") + "_" + System.DateTime.Now.Hour.ToString(@"00") + "-" + System.DateTime.Now.Minute.ToString(@"00") + "-" + System.DateTime.Now.Second.ToString(@"00") + "_Log.txt";
            SCH = new StreamWriter(pfad);
            SCH.WriteLine(System.DateTime.Now.Year.ToString(@"0000") + "-" + System.DateTime.Now.Month.ToString(@"00") + "-" + System.DateTime.Now.Day.ToString(@"00") + " " + System.DateTime.Now.ToLongTimeString() + " Log erstellt.");
            }
        public static void Log(string m)
            {
            if(SCH == null)
                return;
            SCH.WriteLine(System.DateTime.Now.Year.ToString(@"0000") + "-" + System.DateTime.Now.Month.ToString(@"00") + "-" + System.DateTime.Now.Day.ToString(@"00") + " " + System.DateTime.Now.ToLongTimeString() + " " + m);
            // The flush after every line makes each entry reach the file at once, not only when
            // the writer closes.
            SCH.Flush();
            }
        public static void LogSchliessen()
            {
            if(SCH != null)
                SCH.Close();
            }
        #endregion
        #region Ticker-Aktionen
        public static void Tick(string t)
            {
            if (S == null)
                return;
            // The index advances before display, so the first tick shows "/".
            tickerZ = (tickerZ + 1) % 4;
            S.Text = t + " " + tickerT[tickerZ];
            System.Windows.Forms.Application.DoEvents();
            }
        public static void TickSlow(string t, double s)
            {
            if ((System.DateTime.Now - tickerU).TotalSeconds >= s)
                {
                Tick(t);
                tickerU = System.DateTime.Now;
                }
            }
        public static void Fortschritt(double w)
            {
            if (SB == null)
                return;
            // w is a fraction from 0 to 1 scaled to the bar's span: with range 0 to 100, 0.37
            // gives 37. A result outside Minimum..Maximum makes ProgressBar.Value throw
            // ArgumentOutOfRangeException.
            SB.Value = (int)(w * (SB.Maximum - SB.Minimum));
            }
        #endregion
        #region FeedBack-Aktionen
        public static void FeedBackLeeren()
            {
            if (F == null)
                return;
            F.Text = "";
            }
        public static void Status(string t)
            {
            if (S == null)
                return;
            if (S.InvokeRequired)
                {
                SichererRufDelegat2 Del = new SichererRufDelegat2(Status);
                S.Invoke(Del, new object[] { t });
                }
            else
                S.Text = t;
            }
        /// <summary>
        /// Shows t for ms milliseconds, using the busy pause, then shows t2; it does not marshal to
        /// the UI thread.
        /// </summary>
        public static void Status(string t, int ms, string t2)
            {
            if (S == null)
                return;
            S.Text = t;
            MachPause(ms, true);
            S.Text = t2;
            }
        public enum ZeitStempel { Kein, Uhrzeit, DatumUhrzeit }
        public static void FeedBack(string t, ZeitStempel z)
            {
            if (F == null)
                return;
            // Invoke blocks the calling thread until the UI thread has appended the line.
            if (F.InvokeRequired)
                {
                SichererRufDelegat Del = new SichererRufDelegat(FeedBack);
                F.Invoke(Del, new object[] { t, z });
                }
            else
                {
                string Stempl = "";
                if (z == ZeitStempel.Uhrzeit) Stempl = System.DateTime.Now.ToLongTimeString() + " ";
                if (z == ZeitStempel.DatumUhrzeit) Stempl = System.DateTime.Now.Year.ToString(@"0000") + "-" + System.DateTime.Now.Month.ToString(@"00") + "-" + System.DateTime.Now.Day.ToString(@"00") + " " + System.DateTime.Now.ToLongTimeString() + " ";
                F.AppendText(Stempl + t + Environment.NewLine);
                }
            }
        public static void FeedBack(string t)
            {
            FeedBack(t, ZeitStempel.Kein);
            }
        public static void SetStatusBox(TextBox t)
            {
            S = t;
            }
        public static void SetFeedbackBox(TextBox t)
            {
            F = t;
            }
        public static void SetFortschrittsBalken(ProgressBar s)
            {
            SB = s;
            }
        #endregion
        }
    }
