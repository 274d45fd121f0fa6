using System;
using System.Collections.Generic;

namespace Rescue.Engine.Map.Excluded
{
	/// <summary>
	/// Klasa dziedzicząca po Obszarze mapy.
	/// </summary>
	public sealed class Map : RectangleMapSection
	{
		private List<Region> regions;
		/// <summary>
		/// Only the corners reach the base; regions stays unassigned here.
		/// </summary>
		public Map(Vector leftUpCorner, Vector rightDownCorner): base(leftUpCorner,rightDownCorner)
		{
		}
		/// <summary>
		/// Eksportowane regiony.
		/// </summary>
		public List<Region> Regions
		{
			// Returns the list itself, so callers share any changes made to it.
			get
			{
				return regions;
			}
		}
		/// <summary>
		/// Wczytywanie mapy - zawsze rzuca wyjątek.
		/// </summary>
		/// <returns>nie zwraca wartości, rzuca wyjątek</returns>
		/// <param name="fileName">nazwa pliku mapy.</param>
		public bool LoadMap(String fileName)
		{throw new Exception();
		}
	}
}
