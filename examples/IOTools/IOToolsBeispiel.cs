/*
 * Runs each ZalneTec helper once and prints the results to the console. The steps are a coordinate
 * scaler round trip, several random draws, and fitting an image into a 320x240 picture saved as
 * JPEG. Then come status, feedback, progress, log and remaining-time output through FeedBacker,
 * wired to controls that are never shown. The three arguments are read in this order: the image
 * file, the JPEG target path and the log folder. With fewer arguments, indexing args throws
 * IndexOutOfRangeException.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZalneTec;

namespace IOToolsBeispiel
    {
    // Ruft jeden ZalneTec-Helfer einmal auf: IOToolsBeispiel.exe Bilddatei Ziel.jpg Log-Ordner
    static class Programm
        {
        [STAThread]
        static void Main(string[] args)
            {
            Skalierer S = new Skalierer(-1, -1, 1, 1, 200, 100);
            // FlipY must be set before the pixel values are computed. In ZalneTecTests it turns
            // pY(2.5) on a 100-pixel height from 25 into 74.
            S.FlipY = true;
            int x = S.pX(0.5), y = S.pY(0.5);
            // For its scaler, ZalneTecTests expects 1e12 to come back capped at 1000000 pixels
            // instead of overflowing int.
            Console.WriteLine("Skalierer: (0.5|0.5) -> Pixel (" + x + "|" + y + ") -> zurueck (" + S.rX(x) + "|" + S.rY(y) + "), 1e12 -> Pixel " + S.pX(1e12));

            Zufall Z = new Zufall();
            // Per ZalneTecTests, GanzZ includes both bounds, and Selektor never returns an index
            // whose weight is 0, so here only 0 or 2 can appear.
            Console.WriteLine("Zufall: GanzZ(1,6) = " + Z.GanzZ(1, 6) + ", RatZ(0,1) = " + Z.RatZ(0, 1) + ", NVertZ(100,15) = " + Z.NVertZ(100, 15) + ", Bernoulli(0.5) = " + Z.Bernoulli(0.5) + ", Selektor({1,0,3}) = " + Z.Selektor(new int[] { 1, 0, 3 }));

            Bild B = new Bild();
            // The PictureBox only supplies a 320x240 drawing target.
            B.Initialisiere(new PictureBox { Width = 320, Height = 240 }, 0, 0, 320, 240);
            B.ZeigeBildAn(Image.FromFile(args[0]), Bild.AnzeigeModus.EingepasstZentriert);
            Console.WriteLine("Bild: " + args[0] + " eingepasst und zentriert in 320x240 als " + args[1] + " gespeichert: " + B.SpeichereJPG(args[1], 90));

            TextBox Status = new TextBox();
            TextBox Rueckmeldung = new TextBox { Multiline = true };
            ProgressBar Balken = new ProgressBar();
            FeedBacker.SetStatusBox(Status);
            FeedBacker.SetFeedbackBox(Rueckmeldung);
            FeedBacker.SetFortschrittsBalken(Balken);
            // Logging must be started before FeedBacker.Log writes into the folder.
            FeedBacker.LogStarten(args[2]);
            FeedBacker.Log("Bild gespeichert: " + args[1]);
            FeedBacker.FeedBack("Bild gespeichert", FeedBacker.ZeitStempel.Uhrzeit);
            Console.WriteLine("Feedback: " + Rueckmeldung.Text.Trim());
            FeedBacker.Tick("Arbeite");
            Console.WriteLine("Status: " + Status.Text);
            FeedBacker.Fortschritt(0.4);
            Console.WriteLine("Fortschritt: " + Balken.Value);
            FeedBacker.RestZeitStartJetzt();
            FeedBacker.MachPause(1000, false);
            // Enum.GetValues walks every RestZeitAngabe value, so the same progress state is
            // printed once per format.
            foreach (FeedBacker.RestZeitAngabe A in Enum.GetValues(typeof(FeedBacker.RestZeitAngabe)))
                {
                FeedBacker.RestZeitAngeben("Restzeit bei 1 % nach 1 s (" + A + "): ", 0.01, A);
                Console.WriteLine(Status.Text);
                }
            // The log is closed before the folder is listed, as LogLiegtImOrdner also does before
            // reading the file.
            FeedBacker.LogSchliessen();
            Console.WriteLine("Log: " + string.Join(", ", Directory.GetFiles(args[2])));
            }
        }
    }
