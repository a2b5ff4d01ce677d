/*
 * Checks the table-driven converters that the factories return for table pages. It covers exact
 * byte output and round trips on several pages, and which shortcut types the factories pick. It
 * also covers how unmapped characters and cut-off or unknown byte sequences are either rejected
 * with error 2048 or replaced by '#'.
 */
using SAP.I18N.Rscp4n;
using Xunit;

namespace SAP.I18N.Rscp4n.Tests
{
    [Collection("factories")]
    public class ShortcutTests
    {
        [Theory]
        [InlineData(1401, "Łódź", "A3F364BC")]
        [InlineData(1500, "Привет", "BFE0D8D2D5E2")]
        [InlineData(8000, "ABC日本語テキスト", "41424393FA967B8CEA8365834C83588367")]
        [InlineData(8400, "中文", "D6D0CEC4")]
        [InlineData(8500, "한국어", "C7D1B1B9BEEE")]
        public void TablePages_RoundTrip(int codepage, string text, string hex)
        {
            SAPEncoding encoding = SAPEncoding.GetEncoding(codepage, false);
            byte[] bytes = encoding.GetBytes(text);
            Assert.Equal(hex, System.Convert.ToHexString(bytes));
            Assert.Equal(text, encoding.GetString(bytes));
        }

        [Fact]
        public void Factories_GiveTheTableShortcuts()
        {
            // Page 1401 gets the Sb pair and page 8000 the Db pair, one type for encoding and one
            // for decoding.
            Assert.IsType<ConvertUc2Sb>(ConvertCToXFactory.createConvertCToX(1401, false));
            Assert.IsType<ConvertSb2Uc>(ConvertXToCFactory.createConvertXToC(1401, false));
            Assert.IsType<ConvertUc2Db>(ConvertCToXFactory.createConvertCToX(8000, false));
            Assert.IsType<ConvertDb2Uc>(ConvertXToCFactory.createConvertXToC(8000, false));
        }

        [Fact]
        public void MissingCharacters_AreRejectedOrReplaced()
        {
            ConvertCCCDataException e = Assert.Throws<ConvertCCCDataException>(() => SAPEncoding.GetEncoding(1401, false).GetBytes("a€"));
            Assert.Equal(2048, e.GetError());
            // Only "a" converts before "€". With ignoring on, "€" becomes 0x23, the '#' byte.
            Assert.Equal(1, e.m_nInDone);
            Assert.Equal(new byte[] { 0x61, 0x23 }, SAPEncoding.GetEncoding(1401, true).GetBytes("a€"));

            e = Assert.Throws<ConvertCCCDataException>(() => SAPEncoding.GetEncoding(1100, false).GetBytes("日本"));
            Assert.Equal(2048, e.GetError());
            Assert.Equal(2048, Assert.Throws<ConvertCCCDataException>(() => SAPEncoding.GetEncoding(1700, false).GetString(new byte[] { 0xFF })).GetError());
        }

        [Fact]
        public void DoubleByteDecoder_HandlesCutOffAndUnmappedSequences()
        {
            byte[] cutOff = { 0x41, 0x93 };
            // 0x93 starts the pair 93FA in the 8000 row above, but here no trail byte follows it.
            // Ignoring turns it into one '#', and without ignoring the converter throws after the
            // single byte "A".
            Assert.Equal("A#", SAPEncoding.GetEncoding(8000, true).GetString(cutOff));
            ConvertCCCDataException e = Assert.Throws<ConvertCCCDataException>(() => SAPEncoding.GetEncoding(8000, false).GetString(cutOff));
            Assert.Equal(2048, e.GetError());
            Assert.Equal(1, e.m_nInDone);

            // A lead byte with a trail byte that means nothing takes both bytes.
            byte[] unmapped = { 0x81, 0x20, 0x42 };
            Assert.Equal("#B", SAPEncoding.GetEncoding(8000, true).GetString(unmapped));
            // A real '#' byte decodes without error, so a replaced character and a genuine '#'
            // look the same in the output.
            Assert.Equal("#", SAPEncoding.GetEncoding(8000, false).GetString(new byte[] { 0x23 }));

            byte[] sjis = { 0x93, 0xFA, 0x96, 0x7B };
            // The four bytes decode to two characters, one more than the output array holds.
            Assert.Equal(32, Assert.Throws<ConvertCCCDataException>(() => SAPEncoding.GetEncoding(8000, false).GetChars(sjis, 0, 4, new char[1], 0)).GetError());
        }
    }
}
