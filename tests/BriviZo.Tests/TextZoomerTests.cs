/*
 * Checks that each ZeigDich call sets a TextZoomer's state from the clock: waiting before its
 * start time, flying between start and stop, finished after stop. The assembly attribute turns off
 * xUnit parallelization, which the window tests need because CLImain and FeedBacker are static.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriviZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriviZo.Tests
    {
    public class TextZoomerTests
        {
        [Fact]
        public void WartetFliegtIstFertig()
            {
            ZalneTec.Bild B = new ZalneTec.Bild();
            B.Initialisiere(new PictureBox { Width = 200, Height = 100 }, 0, 0, 200, 100);
            DateTime Jetzt = DateTime.Now;
            TextZoomer Z = new TextZoomer("5", 0, 50, 200, 50, 20, Color.White, Jetzt.AddHours(1), Jetzt.AddHours(2));
            Z.ZeigDich(B);
            Assert.Equal(TextZoomer.Zustand.Wartet, Z.ZustAkt);
            // The times are moved rather than sleeping, so each state change shows immediately.
            Z.StartZeit = Jetzt.AddSeconds(-1);
            Z.ZeigDich(B);
            Assert.Equal(TextZoomer.Zustand.Fliegt, Z.ZustAkt);
            Z.StoppZeit = Jetzt.AddMilliseconds(-1);
            Z.ZeigDich(B);
            Assert.Equal(TextZoomer.Zustand.IstFertig, Z.ZustAkt);
            }
        }
    }
