/*
 * Builds the quiz client window in code: a server address, a player name box owned by CLImain, a
 * connect button, a 640x400 black picture area, an answer box and a read-only feedback log.
 * Connecting, answering and disconnecting go through CLImain's static members, so the window and
 * CLImain share state: the window registers itself as CLImain.HauptFenster and hands its picture
 * size to CLImain and Zeichner. Closing is postponed and retried every 50 ms until CLImain's
 * receive, game-flow and evaluation threads have all ended.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZalneTec;

namespace BriviZo
    {
    public class KlientFenster : Form
        {
        /// <summary>
        /// Public; KlientTests sets and clicks these directly.
        /// </summary>
        public TextBox tAdresse = new TextBox();
        public Button bVerbinden = new Button();
        public PictureBox Bildbox = new PictureBox();
        public TextBox tAntwort = new TextBox();
        public TextBox tFeedback = new TextBox();
        /// <summary>
        /// One-shot retry of Close while background threads still run.
        /// </summary>
        private System.Windows.Forms.Timer Schliesser = new System.Windows.Forms.Timer { Interval = 50 };

        public KlientFenster()
            {
            Text = "IO NetKopfrechnen";
            ClientSize = new Size(660, 600);
            // Must run before the name box is placed and clicked, because CLImain.tSpielername is
            // only created here. Each new window replaces both static references.
            CLImain.HauptFenster = this;
            CLImain.tSpielername = new TextBox();

            Controls.Add(new Label { Text = "Server", Location = new Point(10, 13), AutoSize = true });
            tAdresse.SetBounds(60, 10, 130, 20);
            // The address comes from BriviZo.cfg in the working directory if present, otherwise
            // from CLImain.srvIP. KlientTests expects a successful connect to write the address
            // into that file.
            tAdresse.Text = File.Exists("BriviZo.cfg") ? File.ReadAllText("BriviZo.cfg").Trim() : CLImain.srvIP;
            Controls.Add(new Label { Text = "Name", Location = new Point(205, 13), AutoSize = true });
            CLImain.tSpielername.SetBounds(250, 10, 150, 20);
            bVerbinden.SetBounds(415, 8, 100, 24);
            bVerbinden.Text = "Verbinden";
            bVerbinden.Click += (s, e) => CLImain.StartClient(tAdresse.Text, CLImain.tSpielername.Text);

            Bildbox.SetBounds(10, 42, 640, 400);
            Bildbox.BackColor = Color.Black;
            // Comes after SetBounds, so the drawing surface gets the final 640x400 size.
            CLImain.dasBild.Initialisiere(Bildbox, 0, 0, Bildbox.Width, Bildbox.Height);
            CLImain.BildBreite = Zeichner.BildBreite = Bildbox.Width;
            CLImain.BildHoehe = Zeichner.BildHoehe = Bildbox.Height;

            Controls.Add(new Label { Text = "Antwort", Location = new Point(10, 455), AutoSize = true });
            tAntwort.SetBounds(70, 452, 150, 20);
            tAntwort.KeyDown += tAntwort_KeyDown;
            tFeedback.SetBounds(10, 482, 640, 108);
            tFeedback.Multiline = true;
            tFeedback.ReadOnly = true;
            tFeedback.ScrollBars = ScrollBars.Vertical;
            FeedBacker.SetFeedbackBox(tFeedback);

            Controls.AddRange(new Control[] { tAdresse, CLImain.tSpielername, bVerbinden, Bildbox, tAntwort, tFeedback });
            // Stops itself first so the timer fires once per postponed close. Calling Close again
            // re-runs the FormClosing check below.
            Schliesser.Tick += (s, e) => { Schliesser.Stop(); Close(); };
            FormClosing += (s, e) =>
                {
                // DISCONNECT is only sent while the receive thread is alive, so later retries of
                // the close do not send it again. FrageBeantworten expects exactly one.
                if (CLImain.keepEmpfangAlive && (CLImain.EmpfangsDienst != null) && CLImain.EmpfangsDienst.IsAlive)
                    CLImain.BearbeiteServerBefehl("DISCONNECT");
                // Die Dienste rufen das Fenster per Invoke: erst schliessen, wenn sie beendet sind.
                if (new Thread[] { CLImain.EmpfangsDienst, CLImain.SpielAblaufDienst, CLImain.AuswertungsDienst }.Any(T => (T != null) && T.IsAlive))
                    {
                    // While any service thread runs, the close is cancelled and retried. Nothing
                    // limits how often.
                    e.Cancel = true;
                    Schliesser.Start();
                    }
                };
            }

        private void tAntwort_KeyDown(object sender, KeyEventArgs e)
            {
            // Enter is ignored unless a question currently allows an answer, which limits sending
            // to one answer per question.
            if ((e.KeyCode != Keys.Enter) || !CLImain.AntwortenErlaubt)
                return;
            // The raw text goes out, spaces included. KlientTests expects " 7 " to arrive as
            // "ANSWER| 7 ;".
            CLImain.SchickeAnServer("ANSWER|" + tAntwort.Text);
            // The local check uses the trimmed text, so " 7 " counts as correct against the
            // solutions 7 and sieben.
            CLImain.ZeigeDassGesendetWurde(CLImain.AufgabenLoesungen.Contains(tAntwort.Text.Trim()));
            CLImain.AntwortenErlaubt = false;
            CLImain.LoesungTZ = null;
            tAntwort.Clear();
            }
        }
    }
