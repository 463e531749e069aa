/*
 * Entity Framework Core context over SQLite, with the connection string taken from the
 * ConnectionString setting. The constructor calls EnsureCreated, so the first context built
 * against a new file creates the schema for all seven sets. The services create a short-lived
 * context for each operation.
 */
using DordStream.Configuration;
using Microsoft.EntityFrameworkCore;

namespace DordStream
{
    public class DordStreamContext : DbContext
    {
        private IConfiguration _Configuration;

        public DbSet<Post> Posts { get; set; }
        public DbSet<Label> Labels { get; set; }
        public DbSet<Page> Pages { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<Mail> Mails { get; set; }
        public DbSet<Subscriber> Subscribers { get; set; }
        public DbSet<Widget> Widgets { get; set; }

        public DordStreamContext(IConfiguration configuration)
        {
            _Configuration = configuration;
            Database.EnsureCreated();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(_Configuration["ConnectionString"]);
        }
    }
}
