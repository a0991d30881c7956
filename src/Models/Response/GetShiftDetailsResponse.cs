/*
 * Check-in and check-out dates are optional, and each flag is true exactly when its matching date
 * has a value.
 */
using System;
using System.Text.Json;

namespace NorneLin.Models.Response
{
    public class GetShiftDetailsResponse : VelriBexResponse
    {
        public DateTime? CheckInDate { get; set; }

        public DateTime? CheckOutDate { get; set; }

        public bool IsCheckedIn => CheckInDate.HasValue;

        public bool IsCheckedOut => CheckOutDate.HasValue;
    }
}
