/*
 * Keeps an off-screen Bitmap the size of a PictureBox, plus a Graphics that draws into it, and
 * shows that bitmap in the box on request. Initialisiere must run first, because it creates the
 * bitmap, the Graphics and the Skalierer that every other member reads. Callers draw through G or
 * ZeigeBildAn and then call Refresh, which may be called from any thread. SpeichereJPG writes the
 * bitmap, or any image, to disk as JPEG.
 */
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace ZalneTec
    {
    public class Bild
        {
        private Skalierer _S;
        public Skalierer S
            {
            get { return _S; }
            set { }
            }

        private PictureBox _PB;
        public PictureBox PBx
            {
            get { return _PB; }
            set { }
            }
        public Bitmap BitMp;

        private Graphics _G;
        public Graphics G
            {
            get { return _G; }
            set { }
            }
        public Bild()
            {

            }

        public void Initialisiere(PictureBox ZielPicBox, double reX0, double reY0, double reX1, double reY1)
            {
            _PB = ZielPicBox;
            // The bitmap size is taken once, here, from the box's current display area, so a later
            // resize of the box does not change it.
            BitMp = new Bitmap(_PB.DisplayRectangle.Width, _PB.DisplayRectangle.Height);
            _G = Graphics.FromImage(BitMp);
            _S = new Skalierer();
            // The Skalierer gets this bitmap and the four given bounds; S.pXmax and S.pYmax serve
            // below as the drawing width and height.
            _S.SetP(BitMp);
            _S.SetR(reX0, reY0, reX1, reY1);
            }


        public void Refresh()
            {
            // From a worker thread the method re-invokes itself on the box's UI thread through
            // Invoke, which blocks until it has run there.
            if (_PB.InvokeRequired)
                {
                SichererRufDelegat Del = new SichererRufDelegat(Refresh);
                _PB.Invoke(Del, new object[] { });
                }
            else
                {
                _PB.Image = BitMp;
                _PB.Refresh();
                // DoEvents lets the UI thread handle pending messages between frames when a
                // drawing loop calls Refresh again and again.
                Application.DoEvents();
                }
            }
        private delegate void SichererRufDelegat();

        public enum AnzeigeModus { Unskaliert, Eingepasst, Gezerrt, EingepasstZentriert, UnskaliertZentriert }
        /// <summary>
        /// The five mode checks are independent, but only one can match. Fit modes compare aspect
        /// ratios: a 400x200 image (Prg 2) in a 300x300 target (ratio 1) is drawn 300x150, and the
        /// centred variant moves it down by 0.5*300-0.5*150 = 75.
        /// </summary>
        public void ZeigeBildAn(Image I, AnzeigeModus M)
            {
            if (M == AnzeigeModus.Eingepasst)
                {
                double Prg = 1.0 * I.Width / I.Height;
                if (Prg > 1.0 * S.pXmax / S.pYmax)
                    _G.DrawImage(I, 0, 0, S.pXmax, (int)(S.pXmax / Prg));
                else
                    _G.DrawImage(I, 0, 0, (int)(S.pYmax * Prg), S.pYmax);
                }
            if (M == AnzeigeModus.Unskaliert)
                {
                _G.DrawImage(I, 0, 0);
                }
            if (M == AnzeigeModus.Gezerrt)
                {
                _G.DrawImage(I, 0, 0, S.pXmax, S.pYmax);
                }
            if (M == AnzeigeModus.EingepasstZentriert)
                {
                double Prg = 1.0 * I.Width / I.Height;
                if (Prg > 1.0 * S.pXmax / S.pYmax)
                    checked{ _G.DrawImage(I, 0, (int)(0.5 * S.pYmax - 0.5 * S.pXmax / Prg), S.pXmax, (int)(S.pXmax / Prg)); }
                else
                    checked{_G.DrawImage(I, (int)(0.5 * S.pXmax - 0.5 * S.pYmax * Prg), 0, (int)(S.pYmax * Prg), S.pYmax);}
                }
            if (M == AnzeigeModus.UnskaliertZentriert)
                {
               // When the image is larger than the target, the offsets go negative and the image
               // is cut off equally on both sides.
               checked{ _G.DrawImage(I, (int)(0.5 * S.pXmax - 0.5 * I.Width), (int)(0.5 * S.pYmax - 0.5 * I.Height));}
                }
            }


        public bool SpeichereJPG(string pfad, int proz)
            {
            return SpeichereJPG(BitMp, pfad, proz);
            }

        /// <summary>
        /// Quality goes in as a long through Encoder.Quality; the JPEG encoder expects 0 to 100.
        /// The first encoder with MIME type image/jpeg is used, the method returns false if none
        /// exists, and exceptions from Save reach the caller.
        /// </summary>
        public static bool SpeichereJPG(Image im, string pfad, int proz)
            {
            ImageCodecInfo myImageCodecInfo = null;
            System.Drawing.Imaging.Encoder myEncoder;
            EncoderParameter myEncoderParameter;
            EncoderParameters myEncoderParameters;

            myImageCodecInfo = null;
            myEncoder = System.Drawing.Imaging.Encoder.Quality;
            myEncoderParameters = new EncoderParameters(1);

            myEncoderParameter = new EncoderParameter(myEncoder, (long)proz);
            myEncoderParameters.Param[0] = myEncoderParameter;
            ImageCodecInfo[] arrayICI = ImageCodecInfo.GetImageEncoders();

            for (int x = 0; x < arrayICI.Length; x++)
                {
                if (arrayICI[x].MimeType == "image/jpeg")
                    {
                    myImageCodecInfo = arrayICI[x];
                    break;
                    }
                }
            if (myImageCodecInfo == null) return false;
            im.Save(pfad, myImageCodecInfo, myEncoderParameters);
            return true;
            }

        }
    }
