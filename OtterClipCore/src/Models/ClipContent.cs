/*
 * Each content kind is a sealed record nested in the abstract base, so code that holds a
 * ClipContent tells the kinds apart by matching on the nested type.
 */
using System.Collections.Generic;

namespace OtterClip.Core.Models;

/// <summary>
/// Discriminated content kinds carried on a <see cref="ClipEntry"/>.
/// </summary>
public abstract record ClipContent
{
    /// <summary>
    /// Plain text clip; its positional parameter becomes an init-only Value property that equality
    /// and hashing compare.
    /// </summary>
    public sealed record Text(string Value) : ClipContent;

    /// <summary>
    /// Rich text clip carrying both a plain-text representation (for display/search) and the
    /// original RTF blob (for fidelity when pasting back).
    /// </summary>
    public sealed record RichText(string Plain, byte[] Rtf) : ClipContent;

    /// <summary>
    /// Image clip stored as raw bytes.
    /// </summary>
    public sealed record Image(byte[] Data) : ClipContent;

    /// <summary>
    /// File-reference clip capturing one or more file paths.
    /// </summary>
    public sealed record Files(IReadOnlyList<string> Paths) : ClipContent;
}
