/*
 * Entity Framework Core context that maps the stock adjustment and receipt documents with their
 * lines, the document-number counters, cancel reasons, the module and screen menus with their role
 * grants, and the error log. The provider comes only from the options passed in, and table and key
 * mapping comes from conventions and attributes on the entity classes.
 */
using Database.Model.Inventory;
using Database.Model.System;
using Microsoft.EntityFrameworkCore;

namespace Database.Model
{
    public class AppDbContext : DbContext
    {
        public AppDbContext(DbContextOptions<AppDbContext> options) : base(options)
        {
        }

        public DbSet<DocumentNumber> DocumentNumbers { get; set; }
        public DbSet<CancelDocumentReason> CancelDocumentReasons { get; set; }
        public DbSet<StockAdjustment> StockAdjustments { get; set; }
        public DbSet<StockAdjustmentDtl> StockAdjustmentDtls { get; set; }
        public DbSet<StockReceived> StockReceiveds { get; set; }
        public DbSet<StockReceivedDtl> StockReceivedDtls { get; set; }
        public DbSet<SystemModule> SystemModules { get; set; }
        public DbSet<SystemModuleToRole> SystemModuleToRoles { get; set; }
        public DbSet<SystemScreen> SystemScreens { get; set; }
        public DbSet<SystemScreenToRole> SystemScreenToRoles { get; set; }
        public DbSet<SystemErrorLog> SystemErrorLogs { get; set; }
    }
}
