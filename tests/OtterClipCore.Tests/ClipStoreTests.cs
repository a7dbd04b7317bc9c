using System.Text;
using OtterClip.Core.Models;

namespace OtterClip.Core.Tests;

public sealed class ClipStoreTests : IDisposable
{
    private readonly Harness _h = new();

    public void Dispose() => _h.Dispose();

    private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4 };

    [Fact]
    public void Records_each_kind_and_reads_it_back()
    {
        var rtf = Encoding.UTF8.GetBytes(@"{\rtf1 bold}");
        _h.Store.RecordText("hello", "notepad.exe");
        _h.Store.RecordContent(new ClipContent.RichText("bold", rtf), "winword.exe");
        _h.Store.RecordContent(new ClipContent.Image(Png), "mspaint.exe");
        _h.Store.RecordContent(new ClipContent.Files(new[] { @"C:\a.txt", @"C:\b.txt" }), "explorer.exe");

        _h.Reopen();
        var items = _h.Store.RecentItems(10);

        Assert.Equal(new[] { ClipKind.File, ClipKind.Image, ClipKind.RichText, ClipKind.Text }, items.Select(i => i.Kind));
        Assert.Equal("C:\\a.txt\nC:\\b.txt", items[0].Text);
        Assert.Equal("bold", items[2].Text);
        Assert.Equal(rtf, items[2].RichData);
        Assert.Equal("hello", items[3].Text);
        Assert.Equal("notepad.exe", items[3].SourceApp);
        Assert.NotEqual(Encoding.UTF8.GetBytes("hello"), items[3].TextCipher);

        var image = items[1].ImageFileRef!;
        Assert.Equal(Png, _h.Images.Load(image));
        Assert.NotEqual(Png, File.ReadAllBytes(Path.Combine(_h.ImagesDirectory, image)));
    }

    [Fact]
    public void Stores_repeated_content_once_and_skips_empty_content()
    {
        _h.Store.RecordText("one", "a.exe");
        _h.Store.RecordText("two", "a.exe");
        _h.Store.RecordText("two", "a.exe");
        Assert.Equal(new[] { "two", "one" }, _h.Store.RecentItems(10).Select(i => i.Text));

        _h.Store.RecordText("one", "a.exe");
        Assert.Equal(new[] { "one", "two" }, _h.Store.RecentItems(10).Select(i => i.Text));

        _h.Store.RecordText("  \n", "a.exe");
        _h.Store.RecordContent(new ClipContent.Files(Array.Empty<string>()), "a.exe");
        Assert.Equal(2, _h.Store.RecentItems(10).Count);
    }

    [Fact]
    public void Pin_puts_an_item_first_and_delete_removes_its_image()
    {
        _h.Store.RecordText("old", "a.exe");
        _h.Store.RecordContent(new ClipContent.Image(Png), "a.exe");
        var old = _h.Store.RecentItems(10)[1];

        _h.Store.TogglePin(old);
        _h.Reopen();
        var items = _h.Store.RecentItems(10);
        Assert.Equal("old", items[0].Text);
        Assert.True(items[0].IsPinned);

        _h.Store.TogglePin(items[0]);
        items = _h.Store.RecentItems(10);
        Assert.Equal(ClipKind.Image, items[0].Kind);
        Assert.False(items[1].IsPinned);

        var imageFile = Path.Combine(_h.ImagesDirectory, items[0].ImageFileRef!);
        _h.Store.Delete(items[0]);
        Assert.False(File.Exists(imageFile));
        Assert.Equal(new[] { "old" }, _h.Store.RecentItems(10).Select(i => i.Text));

        // A pinned item copied again keeps its pin, also when a newer pin stands first.
        _h.Store.RecordText("new", "a.exe");
        items = _h.Store.RecentItems(10);
        _h.Store.TogglePin(items[1]);
        _h.Store.TogglePin(items[0]);
        _h.Store.RecordText("old", "a.exe");
        Assert.Equal(new[] { (true, "new"), (true, "old") }, _h.Store.RecentItems(10).Select(i => (i.IsPinned, i.Text)));
    }

    [Fact]
    public void Limits_drop_the_oldest_and_expired_unpinned_items_and_clear_all_removes_everything()
    {
        foreach (var text in new[] { "pinned", "oldest", "b", "expired", "c" })
            _h.Store.RecordText(text, "a.exe");
        var items = _h.Store.RecentItems(10);
        _h.Store.TogglePin(items.Single(i => i.Text == "pinned"));
        items.Single(i => i.Text == "expired").CreatedAt = DateTime.UtcNow.AddDays(-8);
        _h.Context.SaveChanges();

        _h.Store.MaxItems = 3;
        _h.Store.RetentionDays = 7;
        _h.Store.EnforceLimits();
        Assert.Equal(new[] { "pinned", "c", "b" }, _h.Store.RecentItems(10).Select(i => i.Text));

        _h.Store.RecordContent(new ClipContent.Image(Png), "a.exe");
        _h.Store.ClearAll();
        Assert.Empty(_h.Store.RecentItems(10));
        Assert.Empty(Directory.GetFiles(_h.ImagesDirectory));
    }
}
