/*
 * Checks that a latitude lies within -90..90 and a longitude within -180..180, bounds included,
 * and returns a success flag with a message. Latitude is checked first, and its failure is
 * returned without looking at the longitude.
 */
namespace WatchfulModels.Utilities
{
    public class LatLonValidator
    {
        public static (bool,string) Validate(double latitude, double longitude)
        {
            var validationLatitude = ValidateLatitude(latitude);
            if(!validationLatitude.Item1)
            {
                return validationLatitude;
            }
            return ValidateLongitude(longitude);
        }
        
        private static (bool,string) ValidateLatitude(double latitude)
        {
            // NaN fails every comparison here and below, so it is returned as valid with "OK".
            if (latitude > 90.0)
            {
                return (false,$"Latitude can not be greater than 90 and is {latitude}");
            }
            else if (latitude < -90.0)
            {
                return (false,$"Latitude can not be smaller than -90 and is {latitude}");
            }
            return (true,"OK");
        }

        private static (bool,string) ValidateLongitude(double longitude)
        {
            if (longitude > 180.0)
            {
                return (false,$"Longitude can not be greater than 180 and is {longitude}");
            }
            else if (longitude < -180.0)
            {
                return (false,$"Longitude can not be smaller than -180 and is {longitude}");
            }
            return (true, "OK");
        }

    }
}
