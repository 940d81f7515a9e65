// Stands in for the CLZF2 compressor: LZF compression (literal runs of up to 32 bytes, back
// references of 3 to 264 bytes within 8 KB), written here from the format.
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Compress hashes each three-byte window into a table holding the last position seen for that
/// hash. When the remembered position is close enough and its three bytes match, it flushes the
/// pending literals in chunks and writes a back reference. Decompress reads each control byte and
/// either copies that many literals or copies from earlier output.
/// </summary>
public static class CLZF2
{
    private const int HASH_BITS = 14;
    private const int MAX_OFFSET = 8192;
    private const int MAX_MATCH = 264;

    public static byte[] Compress(byte[] input)
    {
        var output = new MemoryStream();
        var table = new int[1 << HASH_BITS];
        for (int k = 0; k < table.Length; k++) table[k] = -1;
        int n = input.Length, i = 0, literals = 0;
        while (i + 2 < n)
        {
            uint h = ((uint)((input[i] << 16) | (input[i + 1] << 8) | input[i + 2]) * 2654435761u) >> (32 - HASH_BITS);
            int r = table[h];
            table[h] = i;
            int off = i - r - 1;
            if (r >= 0 && off < MAX_OFFSET && input[r] == input[i] && input[r + 1] == input[i + 1] && input[r + 2] == input[i + 2])
            {
                int len = 3, max = Math.Min(MAX_MATCH, n - i);
                while (len < max && input[r + len] == input[i + len]) len++;
                WriteLiterals(output, input, literals, i);
                int l = len - 2;
                output.WriteByte((byte)((Math.Min(l, 7) << 5) | (off >> 8)));
                if (l >= 7) output.WriteByte((byte)(l - 7));
                output.WriteByte((byte)off);
                i += len;
                literals = i;
            }
            else
            {
                i++;
            }
        }
        WriteLiterals(output, input, literals, n);
        return output.ToArray();
    }

    private static void WriteLiterals(MemoryStream output, byte[] input, int start, int end)
    {
        while (start < end)
        {
            int count = Math.Min(32, end - start);
            output.WriteByte((byte)(count - 1));
            output.Write(input, start, count);
            start += count;
        }
    }

    public static byte[] Decompress(byte[] input)
    {
        var output = new List<byte>(input.Length * 2);
        int i = 0;
        while (i < input.Length)
        {
            int c = input[i++];
            if (c < 32)
            {
                for (int k = 0; k <= c; k++) output.Add(input[i++]);
            }
            else
            {
                int len = c >> 5;
                if (len == 7) len += input[i++];
                int r = output.Count - ((c & 0x1f) << 8) - input[i++] - 1;
                for (int k = 0; k < len + 2; k++) output.Add(output[r + k]);
            }
        }
        return output.ToArray();
    }
}
