using System.Collections.ObjectModel;

namespace Sytanex.TORTEDOR.Collections.Geolocation
{
    /// <summary>
    /// The geolocations of the console. No service of the program reports any, so the list that
    /// PopulateList fills stays empty.
    /// </summary>
    public class GeolocationCollection : ObservableCollection<string>
    {
        public void PopulateList()
        {
            Clear();
        }
    }
}
