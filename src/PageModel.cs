/*
 * Models one paged query result: PaginatedReponse holds the current page's rows and a row total,
 * and PageModel pairs such a response with a page count.
 */
using Database.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Internal;
using System.Collections.Generic;

namespace Database.Repo
{
    public class PageModel<T>
    {
        public PaginatedReponse<T> Page { get; set; }
        public double TotalPages { get; set; }
    }

    public class PaginatedReponse<T>
    {
        public PaginatedReponse(IEnumerable<T> data, int Count)
        {
            this.Data = data;
            // Set by the repository to the whole query's row count, not the length of Data.
            this.Total = Count;
        }
        public int Id { get; set; }
        public string Description { get; set; }
        public int Total { get; set; }
        public int OrderType { get; set; }
        public int PageNo { get; set; }
        public IEnumerable<T> Data { get; set; }
    }
}
