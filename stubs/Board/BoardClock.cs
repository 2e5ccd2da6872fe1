// Stand-in for the clock and the time zones of the panel's board (BSP, Windows CE), which are not here.
// The board's real-time clock keeps UTC; the system gives its local time in the chosen time zone,
// with daylight saving time only when the daylight adjustment is on, and lists the time zones.
// Here the board's clock runs as the PC's clock at a kept distance from it (the PC's clock is not changed),
// and the time zones are those of the PC (TimeZoneInfo), named by their id.
namespace Braroren.KeyTouch
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public static class BoardClock
    {
        /// <summary>
        /// The time zones of the system, by UTC offset then name.
        /// </summary>
        public static List<TimeZone> TimeZones()
        {
            List<TimeZoneInfo> infos = new List<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones());
            infos.Sort((a, b) => a.BaseUtcOffset != b.BaseUtcOffset ? a.BaseUtcOffset.CompareTo(b.BaseUtcOffset) : string.CompareOrdinal(a.Id, b.Id));
            return infos.ConvertAll(info => (TimeZone)new BoardTimeZone(info.Id));
        }

        /// <summary>
        /// Local time of the board whose clock is clockOffset away from the PC's UTC clock.
        /// </summary>
        public static DateTime LocalTime(TimeSpan clockOffset, TimeZone zone, bool dayLightAdjust)
        {
            DateTime utc = new DateTime((DateTime.UtcNow + clockOffset).Ticks, DateTimeKind.Unspecified);
            return utc + UtcOffset(zone, utc, dayLightAdjust);
        }

        /// <summary>
        /// Distance from the PC's UTC clock that gives the board this local time.
        /// </summary>
        public static TimeSpan ClockOffset(DateTime localTime, TimeZone zone, bool dayLightAdjust)
        {
            DateTime local = new DateTime(localTime.Ticks, DateTimeKind.Unspecified);
            return (local - UtcOffset(zone, local - zone.GetUtcOffset(local), dayLightAdjust)) - new DateTime(DateTime.UtcNow.Ticks, DateTimeKind.Unspecified);
        }

        private static TimeSpan UtcOffset(TimeZone zone, DateTime time, bool dayLightAdjust)
        {
            TimeSpan offset = zone.GetUtcOffset(time);
            if (!dayLightAdjust && zone.IsDaylightSavingTime(time))
            {
                offset -= zone.GetDaylightChanges(time.Year).Delta;
            }
            return offset;
        }
    }

    /// <summary>
    /// A time zone of the system, named by its id; shown as "(UTC+hh:mm) id".
    /// </summary>
    [Serializable]
    public class BoardTimeZone : TimeZone
    {
        private readonly string _id;

        public BoardTimeZone(string id)
        {
            _id = id;
        }

        private TimeZoneInfo Info
        {
            get { return TimeZoneInfo.FindSystemTimeZoneById(_id); }
        }

        public override string StandardName
        {
            get { return _id; }
        }

        public override string DaylightName
        {
            get { return _id; }
        }

        public override TimeSpan GetUtcOffset(DateTime time)
        {
            return Info.GetUtcOffset(new DateTime(time.Ticks, DateTimeKind.Unspecified));
        }

        public override bool IsDaylightSavingTime(DateTime time)
        {
            return Info.IsDaylightSavingTime(new DateTime(time.Ticks, DateTimeKind.Unspecified));
        }

        public override DaylightTime GetDaylightChanges(int year)
        {
            TimeZoneInfo.AdjustmentRule rule = Array.Find(Info.GetAdjustmentRules(), r => r.DateStart.Year <= year && year <= r.DateEnd.Year && r.DaylightDelta != TimeSpan.Zero);
            return new DaylightTime(DateTime.MinValue, DateTime.MinValue, rule == null ? TimeSpan.Zero : rule.DaylightDelta);
        }

        public override string ToString()
        {
            TimeSpan offset = Info.BaseUtcOffset;
            return "(UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString(@"hh\:mm") + ") " + _id;
        }
    }
}
