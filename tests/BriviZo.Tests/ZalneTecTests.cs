/*
 * Pins down the ZalneTec helpers with concrete numbers: scaling both ways with capping and
 * flipping, random bounds and weights, every remaining-time format, image placement, JPEG saving
 * and log placement. The remaining-time test fakes elapsed time by writing FeedBacker's private
 * static RZS through reflection.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZalneTec;
using Xunit;

namespace BriviZo.Tests
    {
    public class ZalneTecTests
        {
        [Fact]
        public void SkaliererBeideRichtungenKappungUndFlipY()
            {
            Skalierer S = new Skalierer(0, 0, 10, 10, 100, 100);
            Assert.Equal(25, S.pX(2.5));
            Assert.Equal(25, S.pY(2.5));
            Assert.Equal(2.5, S.rX(25));
            Assert.Equal(2.5, S.rY(25));
            // Results are capped at ±1000000 pixels, so 1e12 cannot overflow int. pY(5e5) would be
            // 5e6 and is capped as well.
            Assert.Equal(1000000, S.pX(1e12));
            Assert.Equal(-1000000, S.pX(-1e12));
            Assert.Equal(1000000, S.pY(5e5));
            S.FlipY = true;
            Assert.Equal(74, S.pY(2.5));
            Assert.Equal(2.5, S.rY(74));
            Assert.Equal(-1000000, S.pY(1e12));
            }

        [Fact]
        public void ZufallGrenzenUndGewichte()
            {
            // The fixed seed makes the thousand draws repeatable.
            Zufall Z = new Zufall(7);
            int[] Gezogen = Enumerable.Range(0, 1000).Select(i => Z.GanzZ(1, 3)).ToArray();
            Assert.Equal(1, Gezogen.Min());
            Assert.Equal(3, Gezogen.Max());
            // Indices 0 and 2 have weight 0 and must never be chosen.
            int[] Gewaehlt = Enumerable.Range(0, 1000).Select(i => Z.Selektor(new int[] { 0, 2, 0, 1 })).Distinct().OrderBy(i => i).ToArray();
            Assert.Equal(new int[] { 1, 3 }, Gewaehlt);
            }

        [Theory]
        [InlineData(93784.5, FeedBacker.RestZeitAngabe.Exakt, "1 Tage 2 Stunden 3 Minuten 4 Sekunden")]
        [InlineData(93784.5, FeedBacker.RestZeitAngabe.Kurz, "1d 02:03:04")]
        [InlineData(5430.5, FeedBacker.RestZeitAngabe.Grob, "über 1 Stunden")]
        [InlineData(45.5, FeedBacker.RestZeitAngabe.Grob, "etwa 50 Sekunden")]
        [InlineData(2000.5, FeedBacker.RestZeitAngabe.Prosa, "mehr als eine halbe Stunde")]
        [InlineData(45.5, FeedBacker.RestZeitAngabe.Prosa, "ein Minütchen")]
        public void RestZeit(double Sekunden, FeedBacker.RestZeitAngabe A, string Erwartet)
            {
            TextBox Status = new TextBox();
            FeedBacker.SetStatusBox(Status);
            // Elapsed time is set to Sekunden, and at half done the texts match that same span.
            // For example, 93784 = 86400 + 7200 + 180 + 4, which is 1 day, 2 hours, 3 minutes and
            // 4 seconds.
            typeof(FeedBacker).GetField("RZS", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.Now.AddSeconds(-Sekunden));
            FeedBacker.RestZeitAngeben("Rest: ", 0.5, A);
            Assert.Equal("Rest: " + Erwartet, Status.Text);
            // At 0.004 done, every format is expected to show only "...".
            FeedBacker.RestZeitAngeben("Rest: ", 0.004, A);
            Assert.Equal("Rest: ...", Status.Text);
            }

        [Fact]
        public void BildZentriertUndAlsJpg()
            {
            Bild B = new Bild();
            B.Initialisiere(new PictureBox { Width = 200, Height = 100 }, 0, 0, 200, 100);
            Bitmap Rot = new Bitmap(40, 40);
            Graphics.FromImage(Rot).Clear(Color.Red);
            B.ZeigeBildAn(Rot, Bild.AnzeigeModus.EingepasstZentriert);
            // The 40x40 image fitted into 200x100 becomes 100x100 at x 50 to 149. Row 50 is
            // sampled just outside and inside both edges.
            Assert.Equal(new int[] { 0, 255, 255, 0 }, new int[] { 47, 53, 146, 153 }.Select(x => (int)B.BitMp.GetPixel(x, 50).R));
            // Clearing to black keeps the first drawing from showing through the second check.
            B.G.Clear(Color.Black);
            B.ZeigeBildAn(Rot, Bild.AnzeigeModus.UnskaliertZentriert);
            // Unscaled and centered, the image covers y 30 to 69 in column 100.
            Assert.Equal(new int[] { 0, 255, 255, 0 }, new int[] { 27, 33, 67, 73 }.Select(y => (int)B.BitMp.GetPixel(100, y).R));
            string Pfad = Path.GetTempFileName();
            Assert.True(B.SpeichereJPG(Pfad, 90));
            using (Image I = Image.FromFile(Pfad))
                {
                Assert.Equal(ImageFormat.Jpeg, I.RawFormat);
                // The saved JPEG has the full picture size, not the 40x40 source.
                Assert.Equal(new Size(200, 100), I.Size);
                }
            // The file is deleted only after the using block, because Image.FromFile keeps it open
            // until disposal.
            File.Delete(Pfad);
            }

        [Fact]
        public void LogLiegtImOrdner()
            {
            string Ordner = Path.Combine(Path.GetTempPath(), "BriviZoLog" + Guid.NewGuid());
            Directory.CreateDirectory(Ordner);
            FeedBacker.LogStarten(Ordner);
            FeedBacker.Log("Hallo");
            FeedBacker.LogSchliessen();
            // Exactly one file ending in _Log.txt must appear, and it must contain the message
            // after a space.
            string[] Dateien = Directory.GetFiles(Ordner, "*_Log.txt");
            Assert.Single(Dateien);
            Assert.Contains(" Hallo", File.ReadAllText(Dateien[0]));
            Directory.Delete(Ordner, true);
            }
        }
    }
