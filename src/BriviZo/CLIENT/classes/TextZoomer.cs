/*
 * A text animation. Between StartZeit and StoppZeit it moves in a straight line from the "von"
 * point to the "nach" point. Size and colour pass linearly through a middle value, first half then
 * second half. ZeigDich works out the state from the clock and draws only while the text is in
 * motion. Callers poll ZustAkt to drop finished items. The three constructors differ only in
 * whether size and colour vary.
 */
using System;
using ZalneTec;
using System.Drawing;

namespace BriviZo
    {
    public class TextZoomer
        {
        public enum Zustand { Wartet, Fliegt, IstFertig }

        private static Brush BuersteA = new SolidBrush(Color.FromArgb(255, 0, 140, 255));

        public Zustand ZustAkt;
        public string T;
        public int vonS;
        public int mittelS;
        public int nachS;
        public double vonX, nachX;
        public double vonY, nachY;

        public Color vonF, mittelF, nachF;

        public DateTime StartZeit;
        public DateTime StoppZeit;

        public TextZoomer(string txt, double vx, double vy, double nx, double ny, int vs, int ms, int ns, Color vf, Color mf, Color nf, DateTime sta, DateTime sto)
            {
            T = txt;
            vonX = vx; vonY = vy; nachX = nx; nachY = ny;
            vonS = vs; mittelS = ms; nachS = ns;
            vonF = vf; mittelF = mf; nachF = nf;
            StartZeit = sta;
            StoppZeit = sto;
            ZustAkt = Zustand.Wartet;
            }
        public TextZoomer(string txt, double vx, double vy, double nx, double ny, int s, Color f, DateTime sta, DateTime sto)
            {
            T = txt;
            vonX = vx; vonY = vy; nachX = nx; nachY = ny;
            vonS = s; mittelS = s; nachS = s;
            vonF = f; mittelF = f; nachF = f;
            StartZeit = sta;
            StoppZeit = sto;
            ZustAkt = Zustand.Wartet;
            }

        public TextZoomer(string txt, double vx, double vy, double nx, double ny, int vs, int ms, int ns, Color f,DateTime sta, DateTime sto)
            {
            T = txt;
            vonX = vx; vonY = vy; nachX = nx; nachY = ny;
            vonS = vs; mittelS = ms; nachS = ns;
            vonF = f; mittelF = f; nachF = f;
            StartZeit = sta;
            StoppZeit = sto;
            ZustAkt = Zustand.Wartet;
            }

        /// <summary>
        /// e is the elapsed share of the time span. For size 4→32→4 over 4 s, at 1 s e = 0.25 and
        /// the size is 2*0.25*4 + 2*0.25*32 = 18. At e = 0.5 it is exactly mittelS.
        /// </summary>
        public void ZeigDich(ZalneTec.Bild B)
            {
            System.DateTime N = System.DateTime.Now;
            if (N < StartZeit)
                ZustAkt = Zustand.Wartet;
            else if (N > StoppZeit)
                ZustAkt = Zustand.IstFertig;
            else
                {
                ZustAkt = Zustand.Fliegt;
                double e = (N - StartZeit).TotalMilliseconds / (StoppZeit - StartZeit).TotalMilliseconds;
                double xDA = (1.0 - e) * vonX + e * nachX;
                double yDA = (1.0 - e) * vonY + e * nachY;
                float szAkt;
                int rAkt; int gAkt; int bAkt;

                if (e < 0.5)
                    {
                    rAkt = (int)(2.0 * (0.5 - e) * vonF.R + 2.0 * e * mittelF.R);
                    gAkt = (int)(2.0 * (0.5 - e) * vonF.G + 2.0 * e * mittelF.G);
                    bAkt = (int)(2.0 * (0.5 - e) * vonF.B + 2.0 * e * mittelF.B);
                    szAkt = (float)(2.0 * (0.5 - e) * vonS + 2.0 * e * mittelS);
                    }
                else
                    {
                    rAkt = (int)(2.0 * (1.0 - e) * mittelF.R + 2.0 * (e - 0.5) * nachF.R);
                    gAkt = (int)(2.0 * (1.0 - e) * mittelF.G + 2.0 * (e - 0.5) * nachF.G);
                    bAkt = (int)(2.0 * (1.0 - e) * mittelF.B + 2.0 * (e - 0.5) * nachF.B);
                    szAkt = (float)(2.0 * (1.0 - e) * mittelS + 2.0 * (e - 0.5) * nachS);
                    }
                
                // Color.FromArgb with three components gives an opaque colour.
                BuersteA = new SolidBrush(Color.FromArgb(rAkt,gAkt,bAkt));
                float bWz = (B.G.MeasureString(T, new System.Drawing.Font("Arial", szAkt)).Width) / 2;
                float hWz = (B.G.MeasureString(T, new System.Drawing.Font("Arial", szAkt)).Height) / 2;
                // The position goes through the Bild's Skalierer via pX and pY. Subtracting half
                // the measured width and height centres the text on that point.
                B.G.DrawString(T, new System.Drawing.Font("Arial", szAkt), BuersteA, B.S.pX(xDA) - bWz, B.S.pY(yDA) - hWz);

                }
            
            }
        }
    }
