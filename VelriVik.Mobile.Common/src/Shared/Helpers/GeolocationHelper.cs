/*
 * Computes the great-circle distance in kilometres between two locations using the haversine
 * formula on a sphere of radius 6371 km.
 */
using System;
using Xamarin.Essentials;

namespace VelriVik.Mobile.Common.Shared.Helpers
{
	public static class GeolocationHelper
	{
		public static double GetDistance(Location pos1, Location pos2)
		{
			double latDelta = ToRadians(pos2.Latitude - pos1.Latitude);
			double lonDelta = ToRadians(pos2.Longitude - pos1.Longitude);

			double a = Math.Pow(Math.Sin(latDelta / 2), 2) + Math.Cos(ToRadians(pos1.Latitude)) * Math.Cos(ToRadians(pos2.Latitude)) * Math.Pow(Math.Sin(lonDelta / 2), 2);
			// Math.Min caps the root at 1, so Asin stays defined when rounding pushes it just
			// above 1 for nearly antipodal points.
			double c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
			double distance = 6371 * c;

			return distance;

			static double ToRadians(double degrees) => Math.PI / 180 * degrees;
		}
	}
}
