namespace WatchfulModels
{
    /// <summary>
    /// The alarm a vessel raises, stored as a number in Vessel.AlarmState: 0 when clear, 1 when its
    /// guard-area CPA is within the minimum, 2 when it is inside a restricted area.
    /// </summary>
    public enum AlarmState
    {
        WARNING = 0,
        ALARM = 1,
        GUARD_DANGER = 2
    }
}
