namespace WatchfulAppMaui.ViewModels;

public partial class ReportsViewModel
{
    /// <summary>
    /// The daily report's map: the chosen day's fishing gear, wildlife and logged vessels, shown
    /// over the selected extent, else the stored default one. It stays empty until a user is
    /// signed in with a project. The viewport handler DisposeMap takes off is put back here.
    /// </summary>
    private async Task<Map> CreateDailyReportMap()
    {
        var user = userState.User;
        var clientId = clientProjectService.ClientProjectUser?.ClientId;
        var projectId = clientProjectService.ClientProjectUser?.ProjectId;
        var map = new Map();
        if (user is not null && clientId is not null && projectId is not null)
        {
            // The same local day as the report itself.
            var startTime = new DateOnly(DailyReportDate.Year, DailyReportDate.Month, DailyReportDate.Day).ToDateTime(TimeOnly.MinValue, DateTimeKind.Local);
            var endTime = startTime.AddHours(23).AddMinutes(59).AddSeconds(59);
            map = await reportService.CreateMap(startTime.ToUniversalTime(), endTime.ToUniversalTime(), clientId.Value, projectId.Value, user.OwnVesselMmsi);
        }

        map.Navigator.ZoomToBox(_selectedExtent ?? defaultExtent);
        map.Navigator.ViewportChanged += Navigator_ViewportChanged;
        return map;
    }
}
