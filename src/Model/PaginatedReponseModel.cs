/*
 * Carries one page of results as an IEnumerable of T, with integer Total, PageNo and OrderType
 * fields.
 */
using System.Collections.Generic;

namespace Database.Repo.Model
{
    public class PaginatedReponseModel<T>
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public int Total { get; set; }

        public int OrderType { get; set; }

        public int PageNo { get; set; }

        public IEnumerable<T> Data { get; set; }
    }
}
