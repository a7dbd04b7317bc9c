/*
 * Holds one clipboard entry as stored columns: the kind as a raw string, and the text and rich
 * data as sealed byte arrays. Unmapped properties convert these on each access through
 * Cipher.Shared, so that must be assigned before Text or RichData is read or written.
 */
using System.ComponentModel.DataAnnotations.Schema;
using OtterClip.Core.Crypto;

namespace OtterClip.Core.Models
{
    public class ClipItem
    {
        public long Seq { get; set; }
        public Guid Id { get; set; } = Guid.NewGuid();
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public string KindRaw { get; set; } = "text";
        public byte[] TextCipher { get; set; } = Array.Empty<byte>();
        public byte[]? RichCipher { get; set; }
        public string ContentHash { get; set; } = "";
        public string? ImageFileRef { get; set; }
        public string? SourceApp { get; set; }
        public bool IsPinned { get; set; }
        public DateTime? PinnedAt { get; set; }
        public long ByteSize { get; set; }

        [NotMapped]
        public ClipKind Kind
        {
            // Any unrecognised raw string reads as Text; for example "video" becomes
            // ClipKind.Text.
            get => ClipKindExtensions.FromRaw(KindRaw);
            set => KindRaw = value.ToRaw();
        }

        [NotMapped]
        public string Text
        {
            // An empty cipher or no shared Cipher reads as "". A blob that fails to open, such as
            // one under another key, also reads as "" because OpenString returns null.
            get => TextCipher.Length == 0 || Cipher.Shared is null
                ? ""
                : Cipher.Shared.OpenString(TextCipher) ?? "";
            set => TextCipher = Cipher.Shared?.SealString(value) ?? Array.Empty<byte>();
        }

        [NotMapped]
        public byte[]? RichData
        {
            get => RichCipher is null || Cipher.Shared is null
                ? null
                : Cipher.Shared.Open(RichCipher);
            // Null clears RichCipher. With no shared Cipher, a non-null value also leaves it null.
            set => RichCipher = value is null
                ? null
                : Cipher.Shared?.Seal(value);
        }
    }

    public enum ClipKind
    {
        Text,
        RichText,
        Image,
        File
    }

    public static class ClipKindExtensions
    {
        /// <summary>
        /// ToRaw and FromRaw round-trip every defined kind. An undefined enum value is written as
        /// "text".
        /// </summary>
        public static string ToRaw(this ClipKind kind) => kind switch
        {
            ClipKind.Text => "text",
            ClipKind.RichText => "richText",
            ClipKind.Image => "image",
            ClipKind.File => "file",
            _ => "text"
        };

        public static ClipKind FromRaw(string raw) => raw switch
        {
            "richText" => ClipKind.RichText,
            "image" => ClipKind.Image,
            "file" => ClipKind.File,
            _ => ClipKind.Text
        };
    }
}
