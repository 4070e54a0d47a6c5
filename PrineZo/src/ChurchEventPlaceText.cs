using System;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// The one line that says where a church event takes place: the off-campus place and its address,
    /// else the booked facility and room, else the free-text location.
    /// </summary>
    public static class ChurchEventPlaceText
    {
        public static string Line(bool offCampus, string placeName, string street, string city, string state, string zip,
            string facilityName, string roomName, string location)
        {
            if (offCampus)
            {
                string stateZip = Join(" ", state, zip);
                string address = Join(", ", street, city, stateZip);
                string off = Join(", ", placeName, address);
                if (off.Length > 0) return off;
            }
            else
            {
                string booked = Join(" - ", facilityName, roomName);
                if (booked.Length > 0) return booked;
            }
            return (location ?? string.Empty).Trim();
        }

        private static string Join(string separator, params string[] parts) =>
            string.Join(separator, parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
    }
}
