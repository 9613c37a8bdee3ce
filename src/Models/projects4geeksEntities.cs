/*
 * Maps the site's entity classes onto an existing SQLite store through Entity Framework 6. The
 * static constructor turns off database initialization, so EF neither creates nor checks tables
 * and the schema must already match the model. OnModelCreating names each entity's key by hand.
 * The DbConfiguration subclass in the same assembly gives EF a provider resolver, so every SQLite
 * connection the context opens is paired with SQLiteFactory.Instance.
 */
namespace Project4Geeks.Models
{
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.SQLite;

    // The site's store: the SQLite file named by the connection string "projects4geeksEntities",
    // whose tables App_Data/schema.sql makes.
    public partial class projects4geeksEntities : DbContext
    {
        static projects4geeksEntities()
        {
            // A null initializer means EF never builds, seeds or verifies the database; the tables
            // come only from the schema script.
            Database.SetInitializer<projects4geeksEntities>(null);
        }

        /// <summary>
        /// The "name=" form makes EF look the string up in the config file's connection strings
        /// instead of treating it as a database name.
        /// </summary>
        public projects4geeksEntities()
            : base("name=projects4geeksEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Keys are set explicitly because names like AID or ArID fit neither EF's Id nor
            // TypeNameId convention, and without them EF would find no key and refuse to build the
            // model.
            modelBuilder.Entity<Admin>().HasKey(n => n.AID);
            modelBuilder.Entity<Language>().HasKey(n => n.LID);
            modelBuilder.Entity<User>().HasKey(n => n.UID);
            modelBuilder.Entity<Article>().HasKey(n => n.ArID);
            modelBuilder.Entity<Project>().HasKey(n => n.PID);
            modelBuilder.Entity<Question>().HasKey(n => n.QID);
            modelBuilder.Entity<Answer>().HasKey(n => n.AnsID);
            modelBuilder.Entity<Comment>().HasKey(n => n.CID);
            modelBuilder.Entity<AFile>().HasKey(n => n.AFID);
            modelBuilder.Entity<PFile>().HasKey(n => n.PFID);
        }

        /// <summary>
        /// Only six entity sets are exposed here; Answer, Comment, AFile and PFile get keys above
        /// but no DbSet on this context.
        /// </summary>
        public virtual DbSet<Admin> Admins { get; set; }
        public virtual DbSet<Language> Languages { get; set; }
        public virtual DbSet<Article> Articles { get; set; }
        public virtual DbSet<Question> Questions { get; set; }
        public virtual DbSet<Project> Projects { get; set; }
        public virtual DbSet<User> Users { get; set; }
    }

    // The netstandard SQLiteConnection names no DbProviderFactory of its own, so EF is told it here.
    public class projects4geeksConfiguration : DbConfiguration
    {
        public projects4geeksConfiguration()
        {
            SetProviderFactoryResolver(new SQLiteFactoryResolver());
        }

        class SQLiteFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                // Any other connection type falls back to the factory registered for it in the
                // provider tables.
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
