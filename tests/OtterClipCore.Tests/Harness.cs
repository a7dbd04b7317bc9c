using System.Security.Cryptography;
using OtterClip.Core.Crypto;
using OtterClip.Core.Store;

namespace OtterClip.Core.Tests;

/// <summary>A ClipStore joined as the App joins it: SQLite file, encrypted ImageStore, Cipher.Shared.</summary>
public sealed class Harness : IDisposable
{
    // Every test sets Cipher.Shared to this one key, so classes running in parallel agree on it.
    public static readonly Cipher Key = new(RandomNumberGenerator.GetBytes(32));

    public string Directory { get; } = Path.Combine(Path.GetTempPath(), "otterclip-" + Guid.NewGuid().ToString("N"));
    public string ImagesDirectory => Path.Combine(Directory, "images");
    public ClipDbContext Context { get; private set; }
    public ImageStore Images { get; }
    public ClipStore Store { get; private set; }

    public Harness()
    {
        Cipher.Shared = Key;
        System.IO.Directory.CreateDirectory(Directory);
        Images = new ImageStore(ImagesDirectory, Cipher.Shared);
        (Context, Store) = Open();
    }

    /// <summary>Opens the same database anew, as the next start of the App would.</summary>
    public void Reopen()
    {
        Context.Dispose();
        (Context, Store) = Open();
    }

    private (ClipDbContext, ClipStore) Open()
    {
        var ctx = new ClipDbContext(Path.Combine(Directory, "history.db"));
        ctx.Database.EnsureCreated();
        return (ctx, new ClipStore(ctx, Images));
    }

    public void Dispose()
    {
        Context.Dispose();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        System.IO.Directory.Delete(Directory, recursive: true);
    }
}
