/*
 * Declares a generic async data-access contract for reference types. Insert, update and delete
 * methods return nothing, and SaveChangesAsync is a separate awaitable call. LoadEntities exposes
 * an IQueryable that the Query, QueryFirstOrDefault and GetDataByPage methods take back as input.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Database.Repo
{
    public interface IRepository<T> where T : class
    {
        Task<List<T>> GetAllAsync();
        Task<T> GetByIdAsync(object id);
        void InsertEntities(T entity);
        void InsertRangeEntities(List<T> entity);
        void UpdateEntities(T entity);
        /// <summary>
        /// Deletes by a key typed as object, like GetByIdAsync; DeleteItem takes the entity itself.
        /// </summary>
        void DeleteEntities(object id);
        void DeleteItem(T entity);
        void DeleteRangeEntities(List<T> datas);
        Task SaveChangesAsync();
        IQueryable<T> LoadEntities();
        Task<T> QueryFirstOrDefault(IQueryable<T> source);
        Task<List<T>> Query(IQueryable<T> source);
        Task<PaginatedReponse<T>> GetDataByPage(IQueryable<T> source, int pageIndex, int pageSize);
    }
}
