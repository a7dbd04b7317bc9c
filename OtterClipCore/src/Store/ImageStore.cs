/*
 * Stores clipboard images as files in one folder, sealed with the optional Cipher, and returns the
 * file name that ClipStore keeps as ClipItem.ImageFileRef.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using OtterClip.Core.Crypto;

namespace OtterClip.Core.Store;

public sealed class ImageStore
{
    private readonly string _directory;
    private readonly Cipher? _crypto;

    public ImageStore(string directory, Cipher? crypto)
    {
        _directory = directory; _crypto = crypto;
    }

    public string Save(byte[] data)
    {
        Directory.CreateDirectory(_directory);
        // A random name of 32 hex digits with a .png extension, whatever the bytes are.
        var name = $"{Guid.NewGuid():N}.png";
        var bytes = _crypto?.Seal(data) ?? data;
        File.WriteAllBytes(Path.Combine(_directory, name), bytes);
        return name;
    }

    public byte[]? Load(string reference)
    {
        var path = Path.Combine(_directory, reference);
        if (!File.Exists(path)) return null;
        var bytes = File.ReadAllBytes(path);
        // When Open yields null, the raw file bytes are returned.
        return _crypto is null ? bytes : _crypto.Open(bytes) ?? bytes; // plaintext from before encryption is enabled is also read as-is
    }

    public void Delete(string reference)
    {
        var path = Path.Combine(_directory, reference);
        // A missing file is skipped and an IOException is swallowed, so a file that is already
        // gone or in use does not interrupt removing the row.
        try { if (File.Exists(path)) File.Delete(path); }
        catch (IOException) { }
    }
}
