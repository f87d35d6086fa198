using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// A repository over one entity set of the context that its factory gives for its access mode.
    /// </summary>
    public abstract class RepositoryBase<TContext, TEntity> : IRepository<TContext, TEntity> where TContext : DbContext where TEntity : class
    {
        protected RepositoryBase(IDatabaseFactory<TContext> databaseFactory, AccessMode accessMode)
        {
            // Repositories built from the same factory and access mode share one context instance,
            // so one SaveChanges commits their changes together.
            DataContext = databaseFactory.Get(accessMode);
            DbSet = DataContext.Set<TEntity>();
        }

        protected TContext DataContext { get; }

        protected DbSet<TEntity> DbSet { get; }

        public IQueryable<TEntity> Query()
        {
            return DbSet;
        }

        public IQueryable<TEntity> Query(Expression<Func<TEntity, bool>> predicate)
        {
            return DbSet.Where(predicate);
        }

        public IQueryable<TEntity> GetAll()
        {
            return DbSet;
        }

        public TEntity GetById(params object[] keyValues)
        {
            return DbSet.Find(keyValues);
        }

        /// <summary>
        /// Only Add saves by default. Update and Delete just mark entity state and need a later
        /// SaveChanges on the context.
        /// </summary>
        public TEntity Add(TEntity entity, string userName = null, bool saveChanges = true)
        {
            if (entity is BaseModel model)
            {
                // Creation time is in UTC. userName may be null.
                model.CreatedDate = DateTime.UtcNow;
                model.CreatedBy = userName;
            }
            DbSet.Add(entity);
            if (saveChanges)
                DataContext.SaveChanges();
            return entity;
        }

        public void Update(TEntity entity)
        {
            // Attaching lets an entity loaded elsewhere be updated without reloading it. Modified
            // includes every property in the update.
            if (DataContext.Entry(entity).State == EntityState.Detached)
                DbSet.Attach(entity);
            DataContext.Entry(entity).State = EntityState.Modified;
        }

        public void Update(TEntity entity, string userName)
        {
            Stamp(entity, userName);
            Update(entity);
        }

        public void Update(TEntity original, TEntity updated, string userName)
        {
            // original must be tracked by this context. The values of updated are copied onto it,
            // and the stamp is applied on top.
            DataContext.Entry(original).CurrentValues.SetValues(updated);
            Stamp(original, userName);
        }

        public void Delete(TEntity entity)
        {
            if (DataContext.Entry(entity).State == EntityState.Detached)
                DbSet.Attach(entity);
            DbSet.Remove(entity);
        }

        public void Delete(object id)
        {
            // A missing id is ignored.
            var entity = DbSet.Find(id);
            if (entity != null)
                DbSet.Remove(entity);
        }

        private static void Stamp(TEntity entity, string userName)
        {
            if (entity is BaseModel model)
            {
                model.UpdatedDate = DateTime.UtcNow;
                model.UpdatedBy = userName;
                // A null UpdateCount counts as zero, so the first update sets it to 1.
                model.UpdateCount = (model.UpdateCount ?? 0) + 1;
            }
        }
    }
}
