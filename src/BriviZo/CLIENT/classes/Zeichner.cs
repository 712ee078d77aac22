/*
 * Draws the remaining-time ring, a 40-pixel circle centred at (BildBreite/2, 150). It starts at
 * the top and sweeps counter-clockwise by the share still left.
 */
using ZalneTec;
using System.Drawing;

namespace BriviZo
    {
    public class Zeichner
        {
        public static int BildHoehe;
        public static int BildBreite;
        
        public Zeichner()
            {
           
            }
        public static void ZeigeRestzeit(ZalneTec.Bild Z, double f)
            {
            int x = BildBreite / 2;
            int y = 150;
            int Groess = 40;
            // f = 0.75 gives an = 90, a quarter circle.
            float an = (float)(360.0 - f * 360);
            System.Drawing.Pen Stift = new Pen(Color.LightGray, 8);
            try
                {
                // Exceptions from DrawArc are swallowed, so that frame simply has no ring.
                Z.G.DrawArc(Stift, x - Groess / 2, y - Groess/2, Groess, Groess, -90, - an);
                }
            catch
                {
                }
            }
        }
    }
