using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace DorriNo.Common.Db
{
    public interface IRepository<TContext, TEntity> where TContext : DbContext where TEntity : class
    {
        IQueryable<TEntity> Query();

        IQueryable<TEntity> Query(Expression<Func<TEntity, bool>> predicate);

        IQueryable<TEntity> GetAll();

        TEntity GetById(params object[] keyValues);

        /// <summary>
        /// Adds the entity, stamping the audit fields of a BaseModel; saveChanges false leaves the
        /// save to the caller's unit of work.
        /// </summary>
        TEntity Add(TEntity entity, string userName = null, bool saveChanges = true);

        void Update(TEntity entity);

        void Update(TEntity entity, string userName);

        void Update(TEntity original, TEntity updated, string userName);

        void Delete(TEntity entity);

        void Delete(object id);
    }
}
