/*
 * Maps clip history entries to a SQLite database at the given file path. Seq and ContentHash are
 * indexed, matching the store's ordering by Seq and its lookups by hash, and KindRaw and
 * TextCipher must be non-null.
 */
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using OtterClip.Core.Crypto;
using OtterClip.Core.Models;

namespace OtterClip.Core.Store;

public class ClipDbContext : DbContext
{
    private readonly string _dbPath;
    public DbSet<ClipItem> Items => Set<ClipItem>();
    public ClipDbContext(string dbPath) => _dbPath = dbPath;
    protected override void OnConfiguring(DbContextOptionsBuilder options)
        => options.UseSqlite($"Data Source={_dbPath}");
    protected override void OnModelCreating(ModelBuilder b)
    {
        var e = b.Entity<ClipItem>();
        e.HasKey(x => x.Id);
        e.HasIndex(x => x.Seq);
        e.HasIndex(x => x.ContentHash);
        e.Property(x => x.KindRaw).IsRequired();
        e.Property(x => x.TextCipher).IsRequired();
    }
}
