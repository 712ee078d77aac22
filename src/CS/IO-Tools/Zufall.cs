/*
 * Draws random values from one shared generator: inclusive integers, uniform doubles,
 * approximately normal values, Bernoulli outcomes and weighted index choices; seeding with the
 * same value repeats the sequence.
 */
using System;

namespace ZalneTec
{
	/// <summary>
	/// Summary description for Zufall.
	/// </summary>
	public class Zufall
	{
		private Random _rnd;
		public Zufall()
		{
			_rnd =new Random();
		}

		public Zufall(int Samen)
		{
			_rnd =new Random(Samen);
		}
		/// <summary>
		/// Gleichverteilte ganze Zufallszahl im Intervall ( [MinWert,MaxWert] )
		/// </summary>
		public int GanzZ(int MinWert, int MaxWert)
		{
			// Next excludes its upper bound, so adding one makes MaxWert reachable; checked throws
			// when MaxWert is int.MaxValue.
			return( _rnd.Next(MinWert, checked(MaxWert+1)) );
		}
		
		/// <summary>
		/// Gleichverteilte Zufallszahl im Intervall ( [,) )
		/// </summary>
		public double RatZ(double MinWert, double MaxWert)
		{
			return( _rnd.NextDouble()*(MaxWert-MinWert) + MinWert );
		}
		
		/// <summary>
		/// Normalverteilte Zufallszahl
		/// </summary>
		public double NVertZ( double MittelWert, double Streuung )
		{
			double Zufall =0.0;
			for(int ii=1;ii<=400;ii++) Zufall =Zufall + _rnd.NextDouble() -0.5;
			Zufall /=400.0;
			// The mean of 400 centred uniforms has standard deviation sqrt(1/12/400) ≈ 0.014434,
			// so dividing by it gives unit spread.
			return Zufall/0.014434*Streuung + MittelWert;
		}


		public bool Bernoulli(double TW)
		{
			// TW of one or more always yields true, zero or less always false.
			return _rnd.NextDouble() < TW ;
		}

		public int Selektor(int[] Parameter)
		{
			int PZSumme = 0;
			for(int ii=0;ii<Parameter.Length;++ii) PZSumme = checked(PZSumme + Parameter[ii]);			
			// Each index appears as often as its weight, e.g. {2,1} fills {0,0,1}, so index 0 wins
			// two times in three.
			int[] Selektor = new int[PZSumme];
			PZSumme = 0;
			for(int ii=0;ii<Parameter.Length;++ii) for(int jj=1;jj<=Parameter[ii];++jj)
				{
					Selektor[PZSumme]=ii;
					++PZSumme;
				}						
			return (Selektor[_rnd.Next(0,PZSumme-1+1)]);
								
		}
		
		private int[] AbsoluteHaeufigkeitInIntervallen(double MinWert, double MaxWert, int IntervallAnzahl, double [] Daten)
		{		
			int [] IH = new int[IntervallAnzahl];
			int j = 0;
			for(int i=0; i<Daten.Length; ++i)
			{
				j =checked((int)( (Daten[i]-MinWert) / 
					( ( MaxWert-MinWert) / IntervallAnzahl ) ));
				// Values outside [MinWert, MaxWert) fall in no interval and are dropped.
				if( 0<=j && j<IntervallAnzahl) ++IH[j];
			}
			return( IH );		
		}
	}
}
