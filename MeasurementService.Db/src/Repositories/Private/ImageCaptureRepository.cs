/*
 * Checks for and looks up ImageCapture rows by id and state, treating only the Active state as
 * active.
 */
namespace MeasurementService.Db.Repositories.Private
{
    using DorriNo.Common.Autofac;
    using DorriNo.Common.Db;
    using MeasurementService.Db.Data;
    using System.Linq;

    [InstancePerDependency]
    internal class ImageCaptureRepository : RepositoryBase<MeasurementDbContext, ImageCapture>, IImageCaptureRepository
    {
        public ImageCaptureRepository(TenantDatabaseFactory<MeasurementDbContext> databaseFactory,
            AccessMode accessMode) : base(databaseFactory, accessMode) { }

        public bool Exists(string id)
        {
            // Any state counts.
            return Query(s => s.Id == id).Any();
        }

        public ImageCapture GetActive(string id)
        {
            // Null when the id is unknown or its capture is not active.
            return Query(s => s.Id == id && s.State == ImageCaptureState.Active).FirstOrDefault();
        }

        public IQueryable<ImageCapture> GetActive()
        {
            // Returns the query without running it, so callers can add filters or paging before it
            // executes.
            return Query(m => m.State == ImageCaptureState.Active);
        }
    }
}
