/*
 * Client for a quiz game played over TCP. StartClient connects and starts a receive thread, which
 * splits incoming UTF-8 text at ';' and passes each '|'-separated command to
 * BearbeiteServerBefehl. That method changes the static state and queues TextZoomer animations.
 * During a round the thread running MachSachen redraws the queued animations and a remaining-time
 * arc into the shared Bild. After STOPGAME, a thread running ZeigeDieAuswertung plays the ranking.
 * derZustand ends each drawing loop, and the command handler joins the old drawing thread before
 * it starts the next one, so only one thread draws at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using ZalneTec;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;

namespace BriviZo
    {
    public class CLImain
        {
        public static int listenport = 13131;
        public static string srvIP = "192.168.2.113";
        public static TcpClient derSocket;
        public static NetworkStream derStrom;
        public static StreamReader derLeser;
        public static Thread EmpfangsDienst;
        public static Thread SpielAblaufDienst;
        public static Thread AuswertungsDienst;
        public static ZalneTec.Bild dasBild = new ZalneTec.Bild();
        public static System.Windows.Forms.Form HauptFenster;

        public static System.Windows.Forms.TextBox tSpielername;

        /// <summary>
        /// Animation positions are computed from these, for example BildBreite / 2 as the
        /// horizontal centre.
        /// </summary>
        public static int BildBreite = 0;
        public static int BildHoehe = 0;

        public enum Zustand { VorDemSpiel, ImSpiel, NachDemSpiel }
        public static Zustand derZustand = Zustand.VorDemSpiel;

        public static string MeinSpielerName = "";
        public static ArrayList Klienten = new ArrayList();

        /// <summary>
        /// The synchronized wrapper protects single Add and Remove calls, but enumerating still
        /// needs a lock on SyncRoot, which MachSachen takes while it copies the list.
        /// </summary>
        public static ArrayList Nachrichten = ArrayList.Synchronized(new ArrayList());

        public static string Rangliste = "";

        public static string AufgabenText = "";
        /// <summary>
        /// This is the earliest start for the next MESSAGE ticker, so messages run one after
        /// another and do not overlap.
        /// </summary>
        public static DateTime NachrichtenStartZeit;
        public static TextZoomer LoesungTZ;
        public static string[] AufgabenLoesungen;
        /// <summary>
        /// Milliseconds; each QUESTION command overwrites it.
        /// </summary>
        public static int LoesungZeitDauer = 4100;

        public static int AufgabenZeitDauer = 5200;
        public static DateTime AufgabenZeitStopp;

        private static bool SchonGeantwortet = false;

        /// <summary>
        /// This is true only while no answer has been marked and AufgabenZeitStopp is still ahead.
        /// Setting it true clears the answered flag, and setting it false marks the answer as
        /// given. The non-short-circuit &amp; evaluates both sides.
        /// </summary>
        public static bool AntwortenErlaubt
            {
            get
                {
                return !SchonGeantwortet & (DateTime.Now < AufgabenZeitStopp);
                }
            set
                {
                SchonGeantwortet = !value;
                }
            }
        /// <summary>
        /// The receive loop runs while this is true; disconnect commands and receive errors clear
        /// it.
        /// </summary>
        public static bool keepEmpfangAlive = true;

        /// <summary>
        /// Runs on SpielAblaufDienst until derZustand leaves ImSpiel. Each pass clears the frame,
        /// draws every queued animation and removes the finished ones from the shared list.
        /// </summary>
        public static void MachSachen()
            {
            while (derZustand == Zustand.ImSpiel)
                {
                ArrayList NachrichtenKopieC;
                try
                    {
                    // Iterating over a copy lets the receive thread add items, and this loop
                    // remove them, without breaking the foreach.
                    lock (Nachrichten.SyncRoot) NachrichtenKopieC = new ArrayList(Nachrichten);
                    }
                catch
                    {
                    NachrichtenKopieC = null;
                    }

                dasBild.G.Clear(Color.Black);
                foreach(TextZoomer Z in NachrichtenKopieC)
                    {
                    Z.ZeigDich(dasBild);
                    if (Z.ZustAkt == TextZoomer.Zustand.IstFertig) Nachrichten.Remove(Z);
                    }
                // The local copy keeps the check and the use on the same object even if the
                // receive thread replaces LoesungTZ in between.
                TextZoomer LoesungTZKopie = LoesungTZ;
                if (LoesungTZKopie != null)
                    {
                    LoesungTZKopie.ZeigDich(dasBild);
                    if (LoesungTZKopie.ZustAkt == TextZoomer.Zustand.IstFertig) LoesungTZ = null;
                    }

                if (AufgabenZeitStopp > System.DateTime.Now)
                    {
                    TimeSpan Diff = AufgabenZeitStopp - System.DateTime.Now;
                    // f is the elapsed share of the answer time: with AufgabenZeitDauer 5200 and
                    // 1300 ms left, f = 1 - 1300/5200 = 0.75.
                    double f = 1.0 - Diff.TotalMilliseconds / AufgabenZeitDauer;
                    Zeichner.ZeigeRestzeit(dasBild, f);
                    }
                dasBild.Refresh();
                Application.DoEvents();
                }
            }
        /// <summary>
        /// The word stays at (BildBreite/2, 200) and grows from size 4 to 32 and back. It lasts
        /// three quarters of LoesungZeitDauer in integer arithmetic: 4100/4*3 = 3075 ms.
        /// </summary>
        public static void ZeigeDassGesendetWurde(bool warrichtig)
            {
            if(warrichtig)
                Nachrichten.Add(new TextZoomer("richtig", BildBreite/2, 200, BildBreite / 2, 200, 4, 32, 4, Color.Green, System.DateTime.Now, System.DateTime.Now.AddMilliseconds(LoesungZeitDauer/4*3)));
            else
                Nachrichten.Add(new TextZoomer("falsch", BildBreite / 2,200, BildBreite/2, 200, 4, 32, 4, Color.Red, System.DateTime.Now, System.DateTime.Now.AddMilliseconds(LoesungZeitDauer / 4 * 3)));
            }
        /// <summary>
        /// Runs on AuswertungsDienst after STOPGAME. It builds the animations once, then redraws
        /// them until all are finished or derZustand leaves NachDemSpiel.
        /// </summary>
        public static void ZeigeDieAuswertung()
            {
            ArrayList TextZeugZ = new ArrayList();
            string T = "";
            int TextBreite = 0;
            int size = 16;
            int zuschub = 0;
            Color Col;
            {
                // Rangliste holds the whole POINTS command, so Zeilen[0] is "POINTS" and the
                // entries follow in groups of name, correct answers and time bonus.
                String[] Zeilen = Rangliste.Split("|".ToCharArray());
                Col = Color.Yellow;
                T = "Runde zuende";
                size = 32;
                // The title crosses from right to left between seconds 1 and 4; zuschub then moves
                // the ranks behind it.
                TextZeugZ.Add(new TextZoomer(T, BildBreite + 150, BildHoehe / 2, -150, BildHoehe / 2, size, Col, System.DateTime.Now.AddSeconds(zuschub + 1), System.DateTime.Now.AddSeconds(zuschub + 4)));
                zuschub += 4;

                size = 16;

                // For "POINTS|A|5|2|B|3|1" the length is 7, so i takes the values 1 and 4 for
                // ranks 1 and 2. Each rank scrolls from below the image to above it over 10 s and
                // starts (i-1)/4 s after the previous one, at 4 s and then 4.75 s.
                for (int i = 1; i < Zeilen.Length-1; i += 3)
                    {
                    T = ((i-1) / 3 + 1) + ". Platz: " + Zeilen[i + 0] + " mit " + Zeilen[i + 1] + " Richtigen und " + Zeilen[i + 2] + " Zeitbonus";
                    TextBreite = (int)(dasBild.G.MeasureString(T, new System.Drawing.Font("Arial", size)).Width);
                    TextZeugZ.Add(new TextZoomer(T, BildBreite / 2, BildHoehe+40, BildBreite / 2, -40.0, size, size, size, Col, System.DateTime.Now.AddSeconds(zuschub + 1.0 * (i - 1) / 4), System.DateTime.Now.AddSeconds(zuschub + 1.0 * (i - 1) / 4 + 10)));
                    }

                bool KeineMehr = false;
                // STARTGAME sets ImSpiel and then joins this thread, so that state change ends the
                // loop early.
                while ((derZustand == Zustand.NachDemSpiel) & (!KeineMehr))
                    {
                    dasBild.G.Clear(Color.Black);
                    KeineMehr = true;
                    foreach (TextZoomer A in TextZeugZ)
                        {
                        A.ZeigDich(dasBild);
                        if (A.ZustAkt != TextZoomer.Zustand.IstFertig) KeineMehr = false;

                        }

                    dasBild.Refresh();
                    Application.DoEvents();

               }

            }

            }
        /// <summary>
        /// Each control is checked on its own. From a worker thread the whole method is invoked on
        /// the UI thread, where both texts are set.
        /// </summary>
        public static void ZeigeSpielerName()
            {
            if (CLImain.tSpielername.InvokeRequired)
                {
                SichererRufDelegat Del = new SichererRufDelegat(ZeigeSpielerName);
                CLImain.tSpielername.Invoke(Del, new object[] { });
                }
            else
                {
                CLImain.tSpielername.Text = MeinSpielerName;
                }

            if (CLImain.HauptFenster.InvokeRequired)
                {
                SichererRufDelegat Del = new SichererRufDelegat(ZeigeSpielerName);
                CLImain.HauptFenster.Invoke(Del, new object[] { });
                }
            else
                {
                CLImain.HauptFenster.Text = MeinSpielerName + " - IO NetKopfrechnen";
                }

            }
        private delegate void SichererRufDelegat();

        /// <summary>
        /// Returns false only for the two disconnect commands, and the receive loop folds that into
        /// keepEmpfangAlive. Unknown commands and the empty strings left by splitting return true
        /// and change nothing.
        /// </summary>
        public static bool BearbeiteServerBefehl(string T)
            {
            string[] Parts = T.Split("|".ToCharArray());
            if (Parts[0] == "SERVERDISCONNECT")
                {
                derSocket.Close();
                derStrom.Close();
                derLeser.Close();
                FeedBacker.FeedBack("Server wurde getrennt.", FeedBacker.ZeitStempel.Uhrzeit);
                derZustand = Zustand.VorDemSpiel;
                keepEmpfangAlive = false;
                return false;
                }
            if (Parts[0] == "DISCONNECT")
                {
                // The DISCONNECT reply has to go out before the socket closes, because
                // SchickeAnServer sends only while connected.
                SchickeAnServer("DISCONNECT");
                derSocket.Close();
                derStrom.Close();
                derLeser.Close();
                FeedBacker.FeedBack("Verbindung getrennt.", FeedBacker.ZeitStempel.Uhrzeit);
                derZustand = Zustand.VorDemSpiel;
                keepEmpfangAlive = false;
                return false;
                }
            if (Parts[0] == "NAME")
                {
                MeinSpielerName = Parts[1];
                ZeigeSpielerName();
                }
            if (Parts[0] == "STARTGAME")
                {
                // ImSpiel has to be set before the Join: the evaluation loop runs only while
                // NachDemSpiel, so it stops, and only then does the new game thread start drawing.
                derZustand = Zustand.ImSpiel;
                if (AuswertungsDienst != null) AuswertungsDienst.Join();
                Nachrichten.Add(new TextZoomer("Runde beginnt", BildBreite + 150, BildHoehe / 2, -150, BildHoehe / 2, 32, Color.Yellow, System.DateTime.Now.AddSeconds(0), System.DateTime.Now.AddSeconds(4)));
                SpielAblaufDienst = new Thread(MachSachen);
                SpielAblaufDienst.Start();
                }
            if (Parts[0] == "STOPGAME")
                {
                // STOPGAME outside a round is ignored. Otherwise the state change ends MachSachen,
                // and the Join waits for it before the evaluation thread starts drawing into the
                // same Graphics.
                if (derZustand == Zustand.ImSpiel)
                    {
                    derZustand = Zustand.NachDemSpiel;
                    SpielAblaufDienst.Join();
                    AuswertungsDienst = new Thread(ZeigeDieAuswertung);
                    AuswertungsDienst.Start();
                    }
                }
            if (Parts[0] == "POINTS")
                {
                // The full text is kept, including the command name, which ZeigeDieAuswertung
                // skips.
                Rangliste = T;
                }

            if (Parts[0] == "MESSAGE")
                {
                System.DateTime StartZE = System.DateTime.Now;
                // A message starts no earlier than the previous one allows. For a 30-character
                // message starting at t, the next may start at t + 30/10 = t + 3 s. Each one
                // crosses from the right edge to x 0 at y 70 in 6 s and fades in and out from
                // black.
                if (StartZE < NachrichtenStartZeit) StartZE = NachrichtenStartZeit;
                    var TZ = new TextZoomer(Parts[1], dasBild.BitMp.Width, 70, 0, 70, 20, 20, 20, System.Drawing.Color.Black, System.Drawing.Color.White, System.Drawing.Color.Black, StartZE, StartZE.AddSeconds(6));
                NachrichtenStartZeit = StartZE.AddSeconds(1.0 * Parts[1].Length / 10);
                Nachrichten.Add(TZ);
                }

            // Format: QUESTION|text|answer time in ms|solution time in ms|solutions. Without a
            // fifth part, AufgabenLoesungen[0] throws and DienstFuerEmpfang logs the command as
            // failed, after the task text and LoesungTZ have already been set.
            if (Parts[0] == "QUESTION")
                {
                AufgabenText = Parts[1];
                AufgabenZeitDauer = Convert.ToInt32(Parts[2]);
                AufgabenZeitStopp = System.DateTime.Now.AddMilliseconds(AufgabenZeitDauer);
                LoesungZeitDauer = Convert.ToInt32(Parts[3]);
                AufgabenLoesungen = new string[Parts.Length - 4];
                for (int i = 4; i < Parts.Length; i++) AufgabenLoesungen[i - 4] = Parts[i];

                // The task text drifts 40 units to the left and 10 down until the deadline.
                Nachrichten.Add(new TextZoomer(Parts[1], BildBreite / 2 + 20, 95, BildBreite / 2 -20, 105, 24, 24, 24, Color.White, Color.White, Color.White, System.DateTime.Now, AufgabenZeitStopp));
                // This waits in LoesungTZ and appears at the deadline, drawn by MachSachen outside
                // the Nachrichten list.
                LoesungTZ = new TextZoomer("leider zu langsam",BildBreite/2, 180, BildBreite / 2, 180,4, 32, 4, System.Drawing.Color.Orange, AufgabenZeitStopp, AufgabenZeitStopp.AddMilliseconds(LoesungZeitDauer/4*3));
                // The first solution appears at the deadline and stays for LoesungZeitDauer.
                Nachrichten.Add(new TextZoomer(AufgabenLoesungen[0], BildBreite / 2 -10, 100, BildBreite / 2 + 10, 100, 24, 24, 24,System.Drawing.Color.LightGray, AufgabenZeitStopp, AufgabenZeitStopp.AddMilliseconds(LoesungZeitDauer)));
                // This clears the answered flag; the deadline in AufgabenZeitStopp then limits
                // answering.
                AntwortenErlaubt = true;
                }
            return true;
            }
        /// <summary>
        /// IPAddress.Parse throws on invalid input, which ends in the catch block. DoEvents lets
        /// the feedback text appear before the blocking TcpClient connect. The address is written
        /// to BriviZo.cfg only after the connection succeeds, and the receive thread starts after
        /// CONNECT has been sent.
        /// </summary>
        public static void StartClient(string ZielIP, string Spielername)
            {
            try
                {
                srvIP = IPAddress.Parse(ZielIP).ToString();
                FeedBacker.FeedBack("Stelle Verbindung her",FeedBacker.ZeitStempel.Uhrzeit);
                Application.DoEvents();
                derSocket = new TcpClient(srvIP, listenport);
                derStrom = derSocket.GetStream();
                derLeser = new StreamReader(derStrom);
                FeedBacker.FeedBack("Verbindung hergestellt",FeedBacker.ZeitStempel.Uhrzeit);
                File.WriteAllText("BriviZo.cfg", srvIP);
                SchickeAnServer("CONNECT|" + Spielername);
                keepEmpfangAlive = true;
                EmpfangsDienst = new Thread(DienstFuerEmpfang);
                EmpfangsDienst.Start();
                }
            catch (Exception)
                {
                FeedBacker.FeedBack("Server nicht erreicht.",FeedBacker.ZeitStempel.Uhrzeit);
                if (derSocket != null)
                    {
                    derSocket.Close();
                    derStrom.Close();
                    derLeser.Close();
                    }
                }

            }
        public static void SchickeAnServer(string T)
            {
            if ((derSocket!= null ) && (derSocket.Connected))
                {
                // Each command is sent as UTF-8 and ends with ';', the framing that
                // DienstFuerEmpfang expects.
                byte[] Daten = System.Text.Encoding.UTF8.GetBytes(T + ";");
                derStrom.Write(Daten, 0, Daten.Length);
                FeedBacker.FeedBack("SENT: " + T + ";", FeedBacker.ZeitStempel.Uhrzeit);
                }
            else
                {
                FeedBacker.FeedBack("Kann nichts senden, da keine Verbindung besteht", FeedBacker.ZeitStempel.Uhrzeit);
                }
            }
        /// <summary>
        /// Runs on EmpfangsDienst until keepEmpfangAlive turns false.
        /// </summary>
        public static void DienstFuerEmpfang()
            {
            string Rec = "";
            string Rest = "";
            // The Decoder keeps incomplete multi-byte UTF-8 sequences between reads, so a
            // character split across two reads still decodes correctly.
            System.Text.Decoder Dekodierer = System.Text.Encoding.UTF8.GetDecoder();
            while (keepEmpfangAlive)
                {
                try
                    {
                    Byte[] In = new Byte[2048];
                    int Anzahl = derStrom.Read(In, 0, In.Length);
                    // A read of 0 bytes means the remote side closed the stream; it is handled
                    // like any other receive error.
                    if (Anzahl == 0)
                        throw new IOException();
                    char[] Zeichen = new char[Anzahl];
                    Rest += new string(Zeichen, 0, Dekodierer.GetChars(In, 0, Anzahl, Zeichen, 0));
                    // nur vollständige, mit ";" beendete Befehle bearbeiten, der Rest wartet auf den nächsten Empfang
                    int Ende = Rest.LastIndexOf(';') + 1;
                    // With "NAME|Bo;MESS" buffered, Ende is 8, Rec becomes "NAME|Bo;" and "MESS"
                    // waits in Rest for the next read.
                    Rec = Rest.Substring(0, Ende).Trim(new char[] { '\n', '\r', '\0' });
                    Rest = Rest.Substring(Ende);
                    // QUESTION commands are logged without their content, so the solutions they
                    // carry do not reach the feedback box.
                    if (!Rec.Contains("QUESTION"))
                        FeedBacker.FeedBack("REC.: " + Rec, FeedBacker.ZeitStempel.Uhrzeit);
                    else
                        FeedBacker.FeedBack("REC.: QUESTION...", FeedBacker.ZeitStempel.Uhrzeit);

                    }
                catch
                    {
                    FeedBacker.FeedBack("Fehler in der Kommunikation. Gebe Verbindung auf.");
                    // The empty Rec gives one empty command below, which BearbeiteServerBefehl
                    // ignores.
                    Rec = "";
                    derSocket.Close();
                    derStrom.Close();
                    derLeser.Close();
                    keepEmpfangAlive = false;
                    }
                string[] Befehle = Rec.Split(";".ToCharArray());
                for (int i = 0; i < Befehle.Length; i++)
                    {
                    try
                        {
                        // With &=, the flag stays false once any command has returned false.
                        keepEmpfangAlive &= BearbeiteServerBefehl(Befehle[i]);
                        }
                    catch
                        {
                        FeedBacker.FeedBack("Fehler bei Befehl \"" + Befehle[i] + "\"");
                        }
                    }

                }
            }
        }
    }
