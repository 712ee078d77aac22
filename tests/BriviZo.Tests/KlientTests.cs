/*
 * Drives a real KlientFenster against a loopback TcpListener and plays the server side through the
 * accepted socket. xUnit creates a new instance per test, so the constructor starts the listener,
 * points CLImain at its port, clears CLImain's message list and shows a window; Dispose closes it.
 * Helpers click Connect, send raw protocol text, collect the bytes received, simulate Enter and
 * poll conditions while pumping the message loop. CLImain is static, so these tests depend on the
 * disabled parallelization in TextZoomerTests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BriviZo;
using Xunit;

namespace BriviZo.Tests
    {
    public class KlientTests : IDisposable
        {
        private TcpListener Server = new TcpListener(IPAddress.Loopback, 0);
        private Socket Gegenstelle;
        private string Empfangen = "";
        private KlientFenster Fenster;

        public KlientTests()
            {
            Server.Start();
            CLImain.listenport = ((IPEndPoint)Server.LocalEndpoint).Port;
            // Nachrichten is static, so entries left from earlier tests would otherwise satisfy
            // Zeigt.
            CLImain.Nachrichten.Clear();
            Fenster = new KlientFenster();
            // Showing creates the window handle that Invoke calls from CLImain's threads require.
            Fenster.Show();
            Fenster.tAdresse.Text = "127.0.0.1";
            CLImain.tSpielername.Text = "Anna";
            }

        public void Dispose()
            {
            // The window is closed before the listener stops, so its DISCONNECT can still be sent.
            Schliesse();
            Server.Stop();
            if (Gegenstelle != null)
                Gegenstelle.Close();
            }

        private void Schliesse()
            {
            if (!Fenster.IsDisposed)
                Fenster.Close();
            Warte(() => Fenster.IsDisposed);
            }

        private void Verbinde()
            {
            Fenster.bVerbinden.PerformClick();
            // PerformClick runs the connect handler synchronously, then AcceptSocket blocks until
            // the client is in.
            Gegenstelle = Server.AcceptSocket();
            Warte(() => Hat("CONNECT|Anna;"));
            }

        private void Schicke(string T)
            {
            Gegenstelle.Send(Encoding.UTF8.GetBytes(T));
            }

        /// <summary>
        /// Drains every available byte into Empfangen, which only grows, so checks also match text
        /// from earlier reads.
        /// </summary>
        private bool Hat(string T)
            {
            while (Gegenstelle.Available > 0)
                {
                byte[] Daten = new byte[Gegenstelle.Available];
                Gegenstelle.Receive(Daten);
                Empfangen += Encoding.UTF8.GetString(Daten);
                }
            return Empfangen.Contains(T);
            }

        /// <summary>
        /// Runs on the UI thread, so DoEvents lets Invoke calls and the window's close timer run.
        /// The test fails after 10 seconds.
        /// </summary>
        private static void Warte(Func<bool> Bedingung)
            {
            DateTime Ende = DateTime.Now.AddSeconds(10);
            while (!Bedingung())
                {
                Assert.True(DateTime.Now < Ende, "Zeit abgelaufen");
                Application.DoEvents();
                Thread.Sleep(10);
                }
            }

        private void Antworte(string T)
            {
            Fenster.tAntwort.Text = T;
            // OnKeyDown is protected, so reflection raises KeyDown as if Enter were pressed in the
            // answer box.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Fenster.tAntwort, new object[] { new KeyEventArgs(Keys.Enter) });
            }

        private bool Zeigt(string T)
            {
            return CLImain.Nachrichten.Cast<TextZoomer>().Any(Z => Z.T == T);
            }

        [Fact]
        public void VerbindenUndName()
            {
            Verbinde();
            // der Befehl kommt in zwei Teilen an, getrennt mitten im "ü"
            byte[] Name = Encoding.UTF8.GetBytes("NAME|Jürgen;");
            // "NAME|J" is 6 bytes and "ü" takes 2, so the first 7 bytes end in the middle of the
            // ü.
            Gegenstelle.Send(Name, 7, SocketFlags.None);
            // Waiting for the receipt log makes sure the first half is processed on its own before
            // the rest arrives.
            Warte(() => Fenster.tFeedback.Text.Contains("REC.:"));
            Gegenstelle.Send(Name, 7, Name.Length - 7, SocketFlags.None);
            Warte(() => Fenster.Text == "Jürgen - IO NetKopfrechnen");
            Assert.Equal("Jürgen", CLImain.tSpielername.Text);
            Assert.Equal("127.0.0.1", File.ReadAllText("BriviZo.cfg"));
            }

        [Fact]
        public void ServerNichtErreicht()
            {
            // With the listener stopped, both the loopback connect and the unresolvable name must
            // each log one failure line. No waiting is needed, because the test reads the feedback
            // right after the clicks.
            Server.Stop();
            Fenster.bVerbinden.PerformClick();
            Fenster.tAdresse.Text = "kein.server";
            Fenster.bVerbinden.PerformClick();
            string[] Zeilen = Fenster.tFeedback.Lines.Where(Z => Z.Contains("Server nicht erreicht.")).ToArray();
            Assert.Equal(2, Zeilen.Length);
            }

        [Theory]
        [InlineData(" 7 ", "richtig")]
        [InlineData("8", "falsch")]
        public void FrageBeantworten(string Antwort, string Gezeigt)
            {
            Verbinde();
            // Before any question, Enter must send nothing. The exact transcript checked at the
            // end proves this.
            Antworte("7");
            Schicke("QUESTION|3 + 4|5000|4000|7|sieben;");
            Warte(() => CLImain.AntwortenErlaubt);
            Antworte(Antwort);
            Assert.True(Zeigt(Gezeigt));
            Assert.Null(CLImain.LoesungTZ);
            // This second answer after the first is ignored, so only one ANSWER appears in the
            // transcript.
            Antworte("7");
            Schliesse();
            Warte(() => Hat("DISCONNECT;"));
            Assert.Equal("CONNECT|Anna;ANSWER|" + Antwort + ";DISCONNECT;", Empfangen);
            }

        [Fact]
        public void Nachricht()
            {
            Verbinde();
            Schicke("MESSAGE|Hallo Welt;");
            Warte(() => Zeigt("Hallo Welt"));
            }

        [Fact]
        public void RundenEndeZeigtRangliste()
            {
            Verbinde();
            Schicke("STARTGAME;");
            Warte(() => CLImain.derZustand == CLImain.Zustand.ImSpiel);
            Schicke("POINTS|Anna|3|120|Bert|1|40;STOPGAME;");
            Warte(() => CLImain.derZustand == CLImain.Zustand.NachDemSpiel);
            // After the round ends, the test waits 5.5 seconds and closes, then expects at least
            // one yellowish pixel (R and G above 150, B below 100) in rows 300 and below, checking
            // every second column.
            DateTime Bis = DateTime.Now.AddSeconds(5.5);
            Warte(() => DateTime.Now > Bis);
            Schliesse();
            Bitmap B = CLImain.dasBild.BitMp;
            bool Gelb = false;
            for (int x = 0; x < B.Width; x += 2)
                for (int y = 300; y < B.Height; y++)
                    {
                    Color F = B.GetPixel(x, y);
                    Gelb |= (F.R > 150) && (F.G > 150) && (F.B < 100);
                    }
            Assert.True(Gelb);
            }

        [Fact]
        public void ServerTrennt()
            {
            Verbinde();
            Schicke("SERVERDISCONNECT;");
            Warte(() => !CLImain.EmpfangsDienst.IsAlive);
            Assert.Contains("Server wurde getrennt.", Fenster.tFeedback.Text);
            }

        [Fact]
        public void ServerWeg()
            {
            Verbinde();
            // An abrupt close without SERVERDISCONNECT must end the receive thread with a
            // communication error message.
            Gegenstelle.Close();
            Warte(() => !CLImain.EmpfangsDienst.IsAlive);
            Assert.Contains("Fehler in der Kommunikation. Gebe Verbindung auf.", Fenster.tFeedback.Text);
            }

        [Fact]
        public void SchliessenTrennt()
            {
            Verbinde();
            Schicke("STARTGAME;");
            Warte(() => CLImain.derZustand == CLImain.Zustand.ImSpiel);
            Schliesse();
            // Schliesse only returns after disposal, and FormClosing postpones that until the
            // threads have ended.
            Assert.False(CLImain.EmpfangsDienst.IsAlive || CLImain.SpielAblaufDienst.IsAlive);
            Warte(() => Hat("DISCONNECT;"));
            }
        }
    }
