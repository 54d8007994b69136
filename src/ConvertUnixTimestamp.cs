/*
 * Converts between whole Unix seconds and DateTime, counted from the UTC epoch.
 */
using System;

public class ConvertUnixTimestamp {
    public ConvertUnixTimestamp() {
    }

    public static DateTime ToDate(double timestampInSecond) {
        DateTime timeStart = new DateTime(1970, 1, 1, 0, 0, 0, 0); //epoch
        TimeSpan toNow = TimeSpan.FromSeconds(timestampInSecond);
        return timeStart.Add(toNow);
    }

    public static double FromDate(DateTime date) {
        DateTime timeStart = new DateTime(1970, 1, 1, 0, 0, 0, 0); //epoch
        // Local or unspecified dates are moved to UTC first, and any fraction is floored away, so
        // 90.7 seconds after the epoch gives 90.
        return Math.Floor((date.ToUniversalTime() - timeStart).TotalSeconds); //result in UTC - Universal TimeCode    
    }
}
