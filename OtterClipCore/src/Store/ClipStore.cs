/*
 * Keeps the clipboard history. It turns captured content into ClipItem rows, skips or refreshes
 * duplicates by content hash, and prunes unpinned rows by count and age. Each new row gets the
 * next value of an in-memory sequence seeded from the largest stored Seq, and that sequence
 * decides recency throughout. Image content is written to ImageStore before its row is saved, and
 * RemoveBacking deletes that file whenever a row is removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore;
using OtterClip.Core.Crypto;
using OtterClip.Core.Models;
using OtterClip.Core.Settings;

namespace OtterClip.Core.Store;

public sealed class ClipStore
{
    /// <summary>Maximum stored items (non-pinned)</summary>
    public long MaxItems { get; set; } = long.MaxValue;
    /// <summary>
    /// A value of long.MaxValue on either limit makes EnforceLimits skip that rule.
    /// </summary>
    public long RetentionDays { get; set; } = long.MaxValue;
    public void RecordText(string raw, string sourceApp)
        => RecordContent(new ClipContent.Text(raw), sourceApp);

    private readonly ClipDbContext _ctx;
    private readonly ImageStore _images;
    private long _nextSeq;

    public ClipStore(ClipDbContext ctx, ImageStore images)
    {
        _ctx = ctx; _images = images;
        var max = _ctx.Items.OrderByDescending(i => i.Seq).Select(i => (long?)i.Seq).FirstOrDefault();
        // An empty table gives a null max, so numbering starts at 1.
        _nextSeq = (max ?? 0) + 1;
    }

    /// <summary>Store a captured clipboard, skipping it when it matches the most recent item (same hash); an equal item buried deeper is refreshed, keeping its pin.</summary>
    public void RecordContent(ClipContent content, string sourceApp)
    {
        var hash = ContentHash(content);
        // Whitespace-only text and an empty file list hash to null and are not stored.
        if (hash is null) return; // empty content: skip

        var recent = RecentItems(500);
        // RecentItems lists pinned items first, so recent[0] is the latest-pinned item when any of
        // these 500 is pinned, and otherwise the highest Seq. Only these 500 rows are searched for
        // an equal hash.
        if (recent.Count > 0 && recent[0].ContentHash == hash) return; // Same as the last one: no need to overwrite
        var existing = recent.FirstOrDefault(i => i.ContentHash == hash);
        if (existing is not null)
        {
            // The older row and its image file are removed and a fresh row with a new Seq is
            // added, which moves the content to the top.
            RemoveBacking(existing);
            _ctx.Items.Remove(existing);
        }

        var item = MakeItem(content, hash, sourceApp);
        if (existing is not null) (item.IsPinned, item.PinnedAt) = (existing.IsPinned, existing.PinnedAt); // the refreshed item keeps its pin
        _ctx.Items.Add(item);
        _ctx.SaveChanges();

        EnforceLimits();
    }

    /// <summary>Delete non-pinned items beyond the count limit or older than the retention period.</summary>
    public void EnforceLimits()
    {
        // Pinned rows are filtered out first, so they neither count toward MaxItems nor expire.
        var all = _ctx.Items.OrderByDescending(i => i.Seq).ToList().Where(i => !i.IsPinned).ToList();
        var removed = new List<ClipItem>();
        if (MaxItems != long.MaxValue && all.Count > MaxItems)
            removed.AddRange(all.Skip((int)MaxItems));
        if (RetentionDays != long.MaxValue)
        {
            var cutoff = DateTime.UtcNow.AddDays(-RetentionDays);
            removed.AddRange(all.Where(i => i.CreatedAt < cutoff));
        }
        if (removed.Count == 0) return;
        // A row can be both over the count and past the cutoff, so Distinct removes it only once.
        foreach (var item in removed.Distinct())
        {
            RemoveBacking(item);
            _ctx.Items.Remove(item);
        }
        _ctx.SaveChanges();
    }

    /// <summary>Delete all history, including pinned ones.</summary>
    public void ClearAll()
    {
        foreach (var item in _ctx.Items.ToList())
        {
            RemoveBacking(item);
            _ctx.Items.Remove(item);
        }
        _ctx.SaveChanges();
    }

    /// <summary>Most recent items, latest first. Pinned ones go to the top.</summary>
    public IReadOnlyList<ClipItem> RecentItems(int limit)
    {
        var all = _ctx.Items.OrderByDescending(i => i.Seq).Take(limit).ToList();
        // Only the newest rows by Seq within the limit are considered, so a pinned row older than
        // that is not returned; pinned rows are ordered by pin time, newest first, and a null
        // PinnedAt sorts last.
        var pinned = all.Where(i => i.IsPinned).OrderByDescending(i => i.PinnedAt ?? DateTime.MinValue);
        var rest = all.Where(i => !i.IsPinned);
        return pinned.Concat(rest).ToList();
    }

    public void Delete(ClipItem item)
    {
        RemoveBacking(item);
        _ctx.Items.Remove(item);
        _ctx.SaveChanges();
    }

    public void TogglePin(ClipItem item)
    {
        item.IsPinned = !item.IsPinned;
        // PinnedAt is cleared on unpin, so it is only set while IsPinned is true.
        item.PinnedAt = item.IsPinned ? DateTime.UtcNow : null;
        _ctx.SaveChanges();
    }

    // --- Internals ---

    private ClipItem MakeItem(ClipContent content, string hash, string sourceApp)
    {
        var seq = _nextSeq++;
        switch (content)
        {
            case ClipContent.Text t:
                return new ClipItem { Seq = seq, Kind = ClipKind.Text, Text = t.Value, ContentHash = hash,
                    SourceApp = sourceApp, ByteSize = Encoding.UTF8.GetByteCount(t.Value) };
            case ClipContent.RichText r:
                return new ClipItem { Seq = seq, Kind = ClipKind.RichText, Text = r.Plain, RichData = r.Rtf,
                    ContentHash = hash, SourceApp = sourceApp, ByteSize = Encoding.UTF8.GetByteCount(r.Plain) };
            case ClipContent.Image i:
                // The image file is written here, before SaveChanges, and ByteSize is the length
                // before encryption.
                var file = _images.Save(i.Data);
                return new ClipItem { Seq = seq, Kind = ClipKind.Image, Text = "", ContentHash = hash,
                    ImageFileRef = file, SourceApp = sourceApp, ByteSize = i.Data.Length };
            case ClipContent.Files f:
                var joined = string.Join("\n", f.Paths);
                return new ClipItem { Seq = seq, Kind = ClipKind.File, Text = joined, ContentHash = hash,
                    SourceApp = sourceApp, ByteSize = Encoding.UTF8.GetByteCount(joined) };
            default:
                throw new ArgumentOutOfRangeException(nameof(content));
        }
    }

    private void RemoveBacking(ClipItem item)
    {
        if (item.ImageFileRef is { } r) _images.Delete(r);
    }

    /// <summary>Hash of the content for dedup (SHA-256/hex; a file list's is marked apart from equal text).</summary>
    private static string? ContentHash(ClipContent content) => content switch
    {
        ClipContent.Text t => string.IsNullOrWhiteSpace(t.Value) ? null : Sha256(Encoding.UTF8.GetBytes(t.Value)),
        ClipContent.RichText r => Sha256(r.Rtf),
        ClipContent.Image i => Sha256(i.Data),
        ClipContent.Files f => f.Paths.Count == 0 ? null : "file:" + Sha256(Encoding.UTF8.GetBytes(string.Join("\n", f.Paths))),
        _ => null,
    };

    /// <summary>
    /// Lowercase hex of the 32-byte digest, 64 characters long.
    /// </summary>
    private static string Sha256(byte[] data)
        => Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(data)).ToLowerInvariant();
}
