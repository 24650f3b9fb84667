/*
 * Returns TargetTimeUtc from the system data manager's single instance.
 */
using System;

public static class DateTimeUtil
{
    public static DateTimeOffset GetDateTime() => SystemDataManager.Instance.TargetTimeUtc;
}
