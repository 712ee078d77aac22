using System;

namespace ZalneTec
{
	/// <summary>
	/// Summary description for Skalierer.
	/// Translates values from a real world space to pixel space.
	/// </summary>
	public class Skalierer
	{
		public double rX0
		{
			get { return _rX0; }
			set { _rX0 = value; }
		}

		public double rX1
		{
			get { return _rX1; }
			set { _rX1 = value; }
		}

		public double rY0
		{
			get { return _rY0; }
			set { _rY0 = value; }
		}

		public double rY1
		{
			get { return _rY1; }
			set { _rY1 = value; }
		}

		public int pXmax
		{
			get { return _pX1; }
			set { _pX1 = value; }
		}

		public int pYmax
		{
			get { return _pY1; }
			set { _pY1 = value; }
		}

		/// <summary>
		/// These are pixel counts, so SetP(Bitmap) stores Width and Height, not the last pixel
		/// index.
		/// </summary>
		private int _pX1 =0; // x: von  0 bis _pnx-1
		private int _pY1 =0; // y: von  0 bis _pny-1 !!! ACHTUNG: Image y: oben=0 - nicht englisch!
		private double _rX0 =0.0; // x: von _rnx0 bis _rnx1
		private double _rX1 =0.0;
		private double _rY0 =0.0; // y: von _rny0 bis _rny1 !!! ACHTUNG: Graph y: unten=y0 - Englische Darstellung
		private double _rY1 =0.0;

		int maxvalue = 1000000;

		public bool FlipY = false;
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public Skalierer( )
		{
			// rIntervall explizit setzen mit SetR( ... )
			// pIntervall explizit setzen mit SetP( ... )
			SetR(0, 0, 1, 1);
			SetP(100, 100);
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="rX0">Menge-X-Ursprung</param>
		/// <param name="rY0">Menge-Y-Ursprung</param>
		/// <param name="rX1">Menge-X-Max</param>
		/// <param name="rY1">Menge-Y-Max</param>
		public Skalierer( double rX0, double rY0, double rX1, double rY1, int pX1, int pY1)
		{
			// Arguments run rX0, rY0, rX1, rY1, which is SetR's order rather than the order of the
			// properties.
			SetR(rX0, rY0, rX1, rY1);
			SetP(pX1, pY1);
		}
		
		/// <summary>
		/// Mengenintervall
		/// </summary>
		/// <param name="X0">MengeX-Ursprung</param>
		/// <param name="X1">MengeX-Max</param>
		/// <param name="Y0">MengeY-Ursprung</param>
		/// <param name="Y1">MengeY-Max</param>
		public void SetR(double X0, double Y0, double X1, double Y1) {
			_rX0 =X0; _rX1 =X1; _rY0 =Y0; _rY1 =Y1;
		}
		
		/// <summary>
		/// Pixelintervall
		/// </summary>
		/// <param name="B">Bitmap B</param>
		public void SetP(System.Drawing.Bitmap B)
		{
			_pX1 =B.Width; _pY1 =B.Height;
		}

		/// <summary>
		/// Pixelintervall
		/// </summary>
		/// <param name="X1">PixelX</param>
		/// <param name="Y1">PixelY</param>
		public void SetP(int X1, int Y1)
		{
			_pX1 =X1; _pY1 =Y1;
		}

		/// <summary>
		/// Pixelbreite W von Mengenbreite bestimmen
		/// </summary>
		public int pW( double W) {
			// This is a linear span conversion: with a range of 0..10 over 100 pixels, W=2.5 gives
			// 25. An equal rX0 and rX1, or an oversized result, throws OverflowException because
			// nothing catches it.
			return checked((int)((W)/(_rX1 - _rX0)*(_pX1) ));
		}
		
		/// <summary>
		/// Pixelhoehe H von Mengenhoehe bestimmen
		/// </summary>
		/// <param name="H">Hoehe</param>
		public int pH(double H) {
			return checked((int)((H)/(_rY1 - _rY0)*(_pY1) ));
		}
		
		/// <summary>
		/// Pixel X von Menge X
		/// </summary>
		/// <param name="X">Menge X</param>
		public int pX( double X) {
			int result = 0;
			try 
			{
				// With rX0=0, rX1=10 and pXmax=100, X=2.5 gives 25, and X=rX1 gives 100, one past
				// the last pixel index.
				result = checked((int)( (X - _rX0)/(_rX1 - _rX0)*(_pX1) ));
			} 
			catch 
			{ 
				// An overflow, or a NaN or infinity from a zero-width range, lands here, and the
				// side of rX1 picks the sign.
				if (X > _rX1) result = maxvalue;
				else result = 0 - maxvalue;
			}
			// Results always stay within ±maxvalue (1000000), even when no overflow occurred.
			result = Math.Min( maxvalue, result );
			result = Math.Max( 0 - maxvalue, result );
			return  result;
		}

		/// <summary>
		/// Pixelhöhe Y von Mengenhöhe Y bestimmen
		/// </summary>
		public int pY( double Y ) 
		{
			int result = 0;					
			if(FlipY==true)
			{				
				try 
				{
					// Real y grows upward while image rows grow downward: with 0..1 over 100 rows,
					// Y=0 gives 99 and Y=1 gives -1.
					result = checked( _pY1 - (int)( (Y - _rY0)/(_rY1 - _rY0)*(_pY1) ) - 1 );
				} 
				catch 
				{ 
					// The signs are swapped against the unflipped branch because the axis is
					// inverted.
					if (Y > _rY1) result = 0 - maxvalue;
					else result = maxvalue;
				}
			}
			else
			{							
				try 
				{
					result = checked( (int)( (Y - _rY0)/(_rY1 - _rY0)*(_pY1) ) );
				} 
				catch 
				{ 
					if (Y > _rY1) result = maxvalue;
					else result = 0 - maxvalue;
				}
			}
			result = Math.Min( maxvalue, result );
			result = Math.Max( 0 - maxvalue, result );
			return  result;
		}

		/// <summary>
		/// Mengenbreite von der Pixelbreite bestimmen
		/// </summary>
		public double rW( int W ) {
			// This is double division, so a zero pixel extent yields infinity or NaN rather than
			// an exception.
			return (_rX1 - _rX0)*W/_pX1;
		}

		/// <summary>
		/// Hoehe bestimmen
		/// </summary>
		public double rH( int H ) {
			return (_rY1 - _rY0)*H/_pY1;
		}

		/// <summary>
		/// Mengen X bestimmen
		/// </summary>
		public double rX( int XCoord ) {
			return (_rX1 - _rX0)*XCoord/_pX1 + _rX0;
		}
		
		/// <summary>
		/// Mengen Y bestimmen
		/// </summary>
		public double rY( int YCoord )
		{
			// This is the inverse of the flipped pY: with 0..1 over 100 rows, row 99 gives 0.
			if(FlipY==true) return (_rY1 - _rY0)*checked(_pY1 -YCoord-1)/_pY1 + _rY0;
			else return (_rY1 - _rY0)*YCoord/_pY1 + _rY0;
		}
	}
}
