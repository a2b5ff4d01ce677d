/*
 * Checks the Unicode pages through SAPEncoding with one text that holds a character outside the
 * Basic Multilingual Plane. Pages 4102 and 4103 give the big- and little-endian arrays, and 4110
 * gives the Utf8 array. It covers round trips, rejecting or replacing an odd byte count or a bad
 * sequence, counts that agree with what is written, and error 32 when the output is too small.
 */
using System;
using System.Text;
using SAP.I18N.Rscp4n;
using Xunit;

namespace SAP.I18N.Rscp4n.Tests
{
    // The factories' shortcut caches have no lock: every test class that reaches them is in this collection.
    [Collection("factories")]
    public class UnicodeTests
    {
        /// <summary>
        /// "😀" is a surrogate pair, so Text has five chars and ten bytes in each form.
        /// </summary>
        const string Text = "Aé€😀";
        static readonly byte[] Utf16BE = { 0x00, 0x41, 0x00, 0xE9, 0x20, 0xAC, 0xD8, 0x3D, 0xDE, 0x00 };
        static readonly byte[] Utf16LE = { 0x41, 0x00, 0xE9, 0x00, 0xAC, 0x20, 0x3D, 0xD8, 0x00, 0xDE };
        static readonly byte[] Utf8 = { 0x41, 0xC3, 0xA9, 0xE2, 0x82, 0xAC, 0xF0, 0x9F, 0x98, 0x80 };

        [Theory]
        [InlineData(4102)]
        [InlineData(4103)]
        public void Utf16_RoundTrips_AndRejectsAnOddByteCount(int codepage)
        {
            byte[] expected = codepage == 4102 ? Utf16BE : Utf16LE;
            SAPEncoding encoding = SAPEncoding.GetEncoding(codepage, false);
            Assert.Equal(expected, encoding.GetBytes(Text));
            Assert.Equal(Text, encoding.GetString(expected));

            // Three bytes leave one byte with no partner. Ignoring errors drops that byte rather
            // than writing '#'.
            byte[] odd = expected[..3];
            Assert.Equal(512, Assert.Throws<ConvertCCCDataException>(() => encoding.GetString(odd)).GetError());
            Assert.Equal("A", SAPEncoding.GetEncoding(codepage, true).GetString(odd));
        }

        [Fact]
        public void Utf8_RoundTrips_AndReplacesOrRejectsABadSequence()
        {
            SAPEncoding encoding = SAPEncoding.GetEncoding(4110, false);
            Assert.Equal(Utf8, encoding.GetBytes(Text));
            Assert.Equal(Text, encoding.GetString(Utf8));

            byte[] bad = { 0x41, 0xFF, 0x42 };
            Assert.Equal("A#B", SAPEncoding.GetEncoding(4110, true).GetString(bad));
            ConvertCCCDataException e = Assert.Throws<ConvertCCCDataException>(() => encoding.GetString(bad));
            Assert.Equal(2048, e.GetError());

            // A four-byte sequence above U+10FFFF is one '#', and the byte after it is still counted.
            Assert.Equal("#A", SAPEncoding.GetEncoding(4110, true).GetString(new byte[] { 0xF4, 0x90, 0x80, 0x80, 0x41 }));
        }

        [Fact]
        public void Counts_MatchWhatIsWritten_AndSpansReachThePointerForm()
        {
            Encoding encoding = SAPEncoding.GetEncoding(4110, false);
            char[] chars = Text.ToCharArray();
            // Offset 1 and count 4 cover "é€😀", which need 2 + 3 + 4 = 9 bytes: Utf8 from index 1.
            int byteCount = encoding.GetByteCount(chars, 1, 4);
            byte[] bytes = new byte[byteCount];
            Assert.Equal(byteCount, encoding.GetBytes(chars, 1, 4, bytes, 0));
            Assert.Equal(Utf8[1..], bytes);

            int charCount = encoding.GetCharCount(Utf8, 1, 9);
            char[] back = new char[charCount];
            Assert.Equal(charCount, encoding.GetChars(Utf8, 1, 9, back, 0));
            Assert.Equal(Text[1..], new string(back));

            // The base Encoding span overload goes through the pointer overload. Sixteen bytes are
            // more than the ten needed.
            Span<byte> span = stackalloc byte[16];
            int written = encoding.GetBytes(Text.AsSpan(), span);
            Assert.Equal(Utf8, span[..written].ToArray());
        }

        [Theory]
        [InlineData(4102)]
        [InlineData(4110)]
        public void TooSmallAnOutput_Throws32(int codepage)
        {
            SAPEncoding encoding = SAPEncoding.GetEncoding(codepage, false);
            // The first four chars are "A", "é", "€" and a high surrogate. In either page the
            // first three alone need more than three bytes.
            ConvertCCCDataException e = Assert.Throws<ConvertCCCDataException>(() => encoding.GetBytes(Text.ToCharArray(), 0, 4, new byte[3], 0));
            Assert.Equal(32, e.GetError());
        }
    }
}
