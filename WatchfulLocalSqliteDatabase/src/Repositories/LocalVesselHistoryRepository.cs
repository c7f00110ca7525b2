/*
 * Reads vessel history from a local SQLite database through EF Core, creating a fresh context from
 * the injected factory on every call. The report methods filter history rows to a UTC time window
 * and inner-join them to vessels on MMSI. They then group the rows in memory into one summary per
 * vessel, holding its first and last transmission times. A per-vessel query returns raw history
 * rows, and a save check blocks a new record when the same vessel already has one created within
 * the last minute. Every method that takes dates throws unless they are UTC-kind.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalVesselHistoryRepository : LocalBaseModelRepository<VesselHistory>
    {
        public LocalVesselHistoryRepository(IDbContextFactory<LocalSqliteDbContext> dbContextFactory, ILogger<LocalVesselHistoryRepository> logger)
            : base(dbContextFactory, logger)
        {

        }

        /// <summary>
        /// Both bounds are inclusive, and equal start and end dates are accepted. History rows with
        /// no matching vessel are dropped by the join. For example, rows at 10:00 and 10:05 for one
        /// MMSI give a single ReportVessel with a first time of 10:00, a last time of 10:05 and a
        /// difference of 5 minutes. Results are ordered by first transmission.
        /// </summary>
        public async Task<List<ReportVessel>> GetReportVessels(DateTime startDate, DateTime endDate)
        {
            if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Date provided not in UTC");
            }
            if (endDate < startDate)
            {
                throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
            }

            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // After AsEnumerable, grouping and projection run client-side, so every joined row in
            // the window is loaded into memory first. Name and ship type come from the first row
            // of each group.
            var query = dbContext.VesselHistory
                .AsNoTracking()
                .Where(vh => vh.ModifiedDate >= startDate && vh.ModifiedDate <= endDate)
                .Join(
                    dbContext.Vessels,
                    vh => vh.MMSI,
                    v => v.MMSI,
                    (vh, v) => new { v.MMSI, v.Name, v.ShipType, vh.ModifiedDate }
                )
                .AsEnumerable()
                .GroupBy(v => v.MMSI)
                .Select(g => new ReportVessel(
                    g.Select(x => x.MMSI).First(),
                    g.Select(x => x.Name).First(),
                    g.Select(x => x.ShipType).First(),
                    g.Select(x => x.ModifiedDate).Min(),
                    g.Select(x => x.ModifiedDate).Max()))
                .OrderBy(e => e.FirstTransmission)
                .ToList();

            return query;
        }

        /// <summary>
        /// The window runs from date to date plus one day, inclusive at both ends, and the time of
        /// day is not truncated. Passing 08:30 therefore covers 08:30 through 08:30 the next day.
        /// Unlike the range overload, this result is not sorted.
        /// </summary>
        public async Task<List<ReportVessel>> GetReportVessels(DateTime date)
        {
            if (date.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Date provided not in UTC");
            }

            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            var query = dbContext.VesselHistory
                .AsNoTracking()
                .Where(vh => vh.ModifiedDate >= date && vh.ModifiedDate <= date.AddDays(1))
                .Join(
                    dbContext.Vessels,
                    vh => vh.MMSI,
                    v => v.MMSI,
                    (vh, v) => new { v.MMSI, v.Name, Type = v.ShipType, vh.ModifiedDate }
                )
                .AsEnumerable()
                .GroupBy(v => v.MMSI)
                .Select(g => new ReportVessel(
                    g.Select(x => x.MMSI).First(),
                    g.Select(x => x.Name).First(),
                    g.Select(x => x.Type).First(),
                    g.Select(x => x.ModifiedDate).Min(),
                    g.Select(x => x.ModifiedDate).Max()
                    ))
                .ToList();

            return query;
        }

        /// <summary>
        /// Filters by window (inclusive) and MMSI, returning rows newest first by ModifiedDate.
        /// </summary>
        public async Task<List<VesselHistory>> GetEntityListByMmsiAsync(DateTime startDate, DateTime endDate, uint mmsi)
        {
            if (startDate.Kind != DateTimeKind.Utc || endDate.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Date provided not in UTC");
            }
            if (endDate < startDate)
            {
                throw new ArgumentException("Invalid Date Range: Start date must be before End date.");
            }

            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            var list = await dbContext.VesselHistory
                .AsNoTracking().OrderByDescending(e => e.ModifiedDate)
                .Where(e => e.ModifiedDate >= startDate && e.ModifiedDate <= endDate)
                .Where(e => e.MMSI == mmsi)
                .ToListAsync();

            return list;
        }

        /// <summary>
        /// Returns false when this MMSI has a history row created less than a minute ago. A row
        /// created 30 seconds ago blocks the save, while one from 90 seconds ago does not.
        /// </summary>
        public async Task<bool> IsAbleToSave(uint mmsi)
        {
            if (mmsi == 0)
            {
                throw new ArgumentException("Vessel MMSI is 0");
            }

            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            // CreatedDate is compared against DateTime.UtcNow, so stored creation times must be
            // UTC for the one-minute window to hold.
            return !await dbContext.VesselHistory.Where(vh => vh.CreatedDate > DateTime.UtcNow.AddMinutes(-1) && vh.MMSI == mmsi).AnyAsync();
        }

        /// <summary>
        /// Per-vessel report summary built from grouped history rows.
        /// </summary>
        public class ReportVessel
        {
            public ReportVessel(uint mmsi, string name, int shipType, DateTime firstTransmission, DateTime lastTransmission)
            {
                Mmsi = mmsi;
                Name = name;
                ShipType = shipType;
                FirstTransmission = firstTransmission;
                LastTransmission = lastTransmission;
                // Computed once here, so later changes to FirstTransmission or LastTransmission do
                // not update it.
                TransmissionDifference = lastTransmission - firstTransmission;
            }

            public uint Mmsi { get; set; }
            public string Name { get; init; }
            public int ShipType { get; set; }
            public DateTime FirstTransmission { get; set; }
            public DateTime LastTransmission { get; set; }
            public TimeSpan TransmissionDifference { get; set; }
        }

    }
}
