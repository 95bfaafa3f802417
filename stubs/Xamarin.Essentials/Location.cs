// Stand-in for Xamarin.Essentials: Location, a point given by latitude and longitude.
namespace Xamarin.Essentials
{
    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
