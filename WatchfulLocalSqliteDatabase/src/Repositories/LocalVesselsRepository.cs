/*
 * Keeps one row per MMSI of vessel data in the local SQLite database and appends position history
 * through the injected history repository. SaveAsync merges an incoming report with the stored
 * row, keeping the stored name and dimensions, then commits and passes the result to SaveHistory,
 * which adds a history entry only when the history repository allows it for that MMSI.
 * SynchronizeStaticInformation does the reverse merge in memory, filling gaps in an incoming
 * vessel from the stored row without saving. The remaining methods serve synchronization: listing
 * and counting rows marked NotSynchronized, and writing back a batch of vessels keyed by MMSI.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using WatchfulModels;

namespace WatchfulLocalSqliteDatabase.Repositories
{
    public class LocalVesselsRepository
    {
        /// <summary>
        /// Each method creates and disposes its own context from this factory, so no tracked state
        /// is shared between calls.
        /// </summary>
        private readonly IDbContextFactory<LocalSqliteDbContext> dbContextFactory;
        private readonly ILogger<LocalVesselsRepository> logger;
        /// <summary>
        /// Used only by SaveHistory to check and store history entries.
        /// </summary>
        private readonly LocalVesselHistoryRepository localVesselHistoryRepository;

        public LocalVesselsRepository(
            IDbContextFactory<LocalSqliteDbContext> dbContextFactory,
            ILogger<LocalVesselsRepository> logger,
            LocalVesselHistoryRepository localVesselHistoryRepository
            )
        {
            this.dbContextFactory = dbContextFactory;
            this.logger = logger;
            this.localVesselHistoryRepository = localVesselHistoryRepository;
        }


        /// <summary>
        /// Returns the first vessel with the given MMSI, or null when none is stored.
        /// </summary>
        public async Task<Vessel?> GetEntityByMmsi(uint mmsi)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();
            return await dbContext.Vessels
                .Where(v => v.MMSI == mmsi)
                .FirstOrDefaultAsync();
        }

        public async Task SaveAsync(Vessel vessel)
        {
            // An MMSI of zero is ignored: nothing is stored and no history entry is written.
            if (vessel.MMSI == 0)
            {
                return;
            }

            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            var storedEntity = dbContext.Vessels.AsNoTracking().FirstOrDefault(x => x.MMSI == vessel.MMSI);
            if (storedEntity != null)
            {
                // Identity fields from the report are taken only when it carries a non-null name
                // and is not the own vessel; an empty name still updates IMONumber and CallSign
                // but keeps the stored name.
                if (vessel.Name != null && !vessel.IsOwnVessel)
                {
                    storedEntity.IMONumber = vessel.IMONumber;
                    storedEntity.CallSign = vessel.CallSign;

                    if (vessel.Name != "")
                    {
                        storedEntity.Name = vessel.Name;
                    }

                    // Dimensions are written once: only from a static report flagged with updated
                    // dimensions, and only while the stored row has none, after which
                    // AreDimensionsUpdated stays true.
                    if (storedEntity.AreDimensionsUpdated == false && vessel.IsStaticInformation && vessel.AreDimensionsUpdated)
                    {
                        storedEntity.DimensionToBow = vessel.DimensionToBow;
                        storedEntity.DimensionToStern = vessel.DimensionToStern;
                        storedEntity.DimensionToPort = vessel.DimensionToPort;
                        storedEntity.DimensionToStarboard = vessel.DimensionToStarboard;
                        storedEntity.AreDimensionsUpdated = true;
                    }
                }

                // A ShipType of zero in the report does not overwrite a known stored type.
                if (vessel.ShipType == 0 && storedEntity.ShipType != 0)
                {
                    vessel.ShipType = storedEntity.ShipType;
                }

                // The incoming object becomes the row that is saved, so it takes the stored
                // creation date, name and dimensions, and a report changes these only through the
                // merge above. For example, an own-vessel report named B against a stored name A
                // skips the merge and is saved as A.
                vessel.ModifiedDate = DateTime.UtcNow;
                vessel.CreatedDate = storedEntity.CreatedDate;
                vessel.Name = storedEntity.Name;
                vessel.AreDimensionsUpdated = storedEntity.AreDimensionsUpdated;
                vessel.DimensionToBow = storedEntity.DimensionToBow;
                vessel.DimensionToPort = storedEntity.DimensionToPort;
                vessel.DimensionToStarboard = storedEntity.DimensionToStarboard;
                vessel.DimensionToStern = storedEntity.DimensionToStern;

                vessel.SyncState = WatchfulModels.Enums.SyncState.NotSynchronized;

                vessel.DateTime = vessel.DateTime.ToUniversalTime();
                // The incoming vessel takes the stored row's key, so the update is of that row.
                vessel.Id = storedEntity.Id;
                storedEntity = vessel;

                dbContext.Vessels.Update(storedEntity);
            }
            else
            {
                // A new MMSI gets CreatedDate, ModifiedDate and DateTime from the current UTC
                // time, replacing any DateTime carried by the report.
                vessel.CreatedDate = DateTime.UtcNow;
                vessel.ModifiedDate = DateTime.UtcNow;
                vessel.DateTime = DateTime.UtcNow;
                dbContext.Vessels.Add(vessel);

                storedEntity = vessel;
            }

            await dbContext.SaveChangesAsync();

            if (storedEntity != null)
            {
                // History is written after the vessel row is committed, from the merged values.
                await SaveHistory(storedEntity);
            }
        }

        /// <summary>
        /// Writes a batch in one SaveChanges call: each entity is inserted when its MMSI is
        /// unknown, otherwise it replaces the stored row and keeps the stored CreatedDate. No
        /// fields are merged here, and each entity's SyncState is written as given.
        /// </summary>
        public async Task PatchSyncState(List<Vessel> entities)
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();

            foreach (var entity in entities)
            {
                var storedEntity = await dbContext.Vessels
                    .AsNoTracking().Where(t => t.MMSI == entity.MMSI)
                    .FirstOrDefaultAsync();

                if (storedEntity == null)
                {
                    entity.CreatedDate = DateTime.UtcNow;
                    entity.ModifiedDate = DateTime.UtcNow;
                    dbContext.Vessels.Add(entity);
                }
                else
                {
                    entity.CreatedDate = storedEntity.CreatedDate;
                    storedEntity = entity;
                    storedEntity.ModifiedDate = DateTime.UtcNow;
                    dbContext.Vessels.Update(storedEntity);
                }
            }

            await dbContext.SaveChangesAsync();

        }

        public async Task<List<Vessel>> GetLocalOnlyEntities()
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();
            // SyncState is compared as integers on both sides; rows in any other state are left
            // out.
            var entities = await dbContext.Vessels.AsNoTracking().Where(v => (int)v.SyncState == (int)WatchfulModels.Enums.SyncState.NotSynchronized).ToListAsync();

            logger.LogInformation($"[LOCAL] Fetched {entities.Count} LocalOnly entities of type {typeof(Vessel).Name}.");
            return entities;
        }

        /// <summary>
        /// Counts with the same filter as GetLocalOnlyEntities without loading the rows.
        /// </summary>
        public async Task<int> CountLocalOnlyEntities()
        {
            using var dbContext = await dbContextFactory.CreateDbContextAsync();
            return await dbContext.Vessels.AsNoTracking().Where(v => (int)v.SyncState == (int)WatchfulModels.Enums.SyncState.NotSynchronized).CountAsync();
        }

        /// <summary>
        /// Mutates the incoming vessel and saves nothing. A name that is empty or equals the MMSI
        /// as text counts as a placeholder and is replaced by the stored name, or by the MMSI text
        /// when the stored name is null or empty; for example MMSI 123456789 named "123456789" with
        /// stored name "Alpha" becomes "Alpha". A null name is left unchanged.
        /// </summary>
        public async Task SynchronizeStaticInformation(Vessel vessel)
        {
            var lastSavedVesselHistory = await GetEntityByMmsi(vessel.MMSI);
            if (lastSavedVesselHistory != null)
            {
                if(vessel.Name == vessel.MMSI.ToString() || vessel.Name == "")
                {
                    vessel.Name = lastSavedVesselHistory.Name is not null ? (lastSavedVesselHistory.Name != "" ? lastSavedVesselHistory.Name : lastSavedVesselHistory.MMSI.ToString()) : lastSavedVesselHistory.MMSI.ToString();
                }

                // Stored dimensions replace the incoming ones whenever the stored row has them,
                // even if the report carries its own.
                if (lastSavedVesselHistory.AreDimensionsUpdated)
                {
                    vessel.DimensionToBow = lastSavedVesselHistory.DimensionToBow;
                    vessel.DimensionToPort = lastSavedVesselHistory.DimensionToPort;
                    vessel.DimensionToStarboard = lastSavedVesselHistory.DimensionToStarboard;
                    vessel.DimensionToStern = lastSavedVesselHistory.DimensionToStern;
                    vessel.AreDimensionsUpdated = true;
                }

                if (vessel.ShipType == 0 && lastSavedVesselHistory.ShipType != 0)
                {
                    vessel.ShipType = lastSavedVesselHistory.ShipType;
                }

            } else if(vessel.Name == "")
            {
                // With no stored row, only an empty name is replaced, by the MMSI text.
                vessel.Name = vessel.MMSI.ToString();
            }
        }

        /// <summary>
        /// Builds a history entry from the position fields; CreatedDate takes the vessel's report
        /// time rather than the time of writing.
        /// </summary>
        private async Task SaveHistory(Vessel vessel)
        {
            if(await localVesselHistoryRepository.IsAbleToSave(vessel.MMSI))
            {
                var vesselHistory = new VesselHistory
                {
                    MMSI = vessel.MMSI,
                    Latitude = vessel.Latitude,
                    Longitude = vessel.Longitude,
                    SpeedOverGround = vessel.SpeedOverGround,
                    CourseOverGround = vessel.CourseOverGround,
                    CreatedDate = vessel.DateTime,
                    ModifiedDate = DateTime.UtcNow,
                    TrueHeading = vessel.TrueHeading
                };

                await localVesselHistoryRepository.SaveAsync(vesselHistory);
            }
        }
    }
}
