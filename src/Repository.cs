/*
 * Exposes one Entity Framework Core entity set of type T through generic read, write and paging
 * calls over a shared context. List and paging reads use AsNoTracking, so their results are
 * detached from the context. Insert, update and delete calls only stage changes in the context,
 * which reach the database when SaveChangesAsync runs. LoadEntities returns the raw set as a
 * queryable that callers can filter and pass to Query, QueryFirstOrDefault or GetDataByPage.
 */
using Database.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Database.Repo
{
    public class Repository<T> : IRepository<T> where T : class
    {
        protected AppDbContext _context;
        private DbSet<T> entities;

        public Repository(AppDbContext context)
        {
            _context = context;
            entities = context.Set<T>();
        }

        public async Task<List<T>> GetAllAsync()
        {
            return await entities.AsNoTracking().ToListAsync();
        }
        public async Task<T> GetByIdAsync(object id)
        {
            // FindAsync returns an entity the context already tracks without querying, otherwise
            // loads it; the result stays tracked, unlike the list reads.
            return await entities.FindAsync(id);
        }
        public void InsertEntities(T entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            entities.Add(entity);
        }
        public void InsertRangeEntities(List<T> entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            entities.AddRange(entity);
        }
        public IQueryable<T> LoadEntities()
        {
            return _context.Set<T>();
        }
        public void UpdateEntities(T entity)
        {
            entities.Attach(entity);
            // Marking the whole entity Modified makes SaveChangesAsync write all of its
            // properties, not only the changed ones.
            _context.Entry(entity).State = EntityState.Modified;
        }
        public void DeleteEntities(object id)
        {
            T entity = entities.Find(id);
            entities.Remove(entity);
        }
        public void DeleteItem(T entity)
        {
            entities.Remove(entity);
        }
        public void DeleteRangeEntities(List<T> datas)
        {
            entities.RemoveRange(datas);
        }
        public async Task SaveChangesAsync()
        {
            await _context.SaveChangesAsync();
        }

        public async Task<T> QueryFirstOrDefault(IQueryable<T> source)
        {
            return await source.AsNoTracking().FirstOrDefaultAsync();

        }

        public async Task<List<T>> Query(IQueryable<T> source)
        {
            return await source.AsNoTracking().ToListAsync();
        }

        public async Task<PaginatedReponse<T>> GetDataByPage(IQueryable<T> source, int pageIndex, int pageSize)
        {

            // Pages are 1-based: pageIndex 3 with pageSize 10 skips 20 rows and takes the next 10.
            var data = await source.Skip((pageIndex - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync();
            int count = source.AsNoTracking().Count();

            PaginatedReponse<T> response = new PaginatedReponse<T>(data, count);
            // Rounds up so a partial last page counts: 25 rows at pageSize 10 gives 3.
            var totalPages = Math.Ceiling((double)count / pageSize);

            PageModel<T> pageModel = new PageModel<T>
            {
                Page = response,
                TotalPages = totalPages,
            };
            return response;

        }
    }
}
