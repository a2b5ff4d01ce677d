/*
 * Drives the generic ConvertCToX and ConvertXToC converters directly and through SAPEncoding. It
 * covers transliteration on page 1155, delayed failure for an unknown page, and the error code and
 * m_nInDone count each converter reports when it meets input it cannot convert, with errors either
 * raised or ignored.
 */
using System.Text;
using SAP.I18N.Rscp4n;
using Xunit;

namespace SAP.I18N.Rscp4n.Tests
{
    [Collection("factories")]
    public class NativeTests
    {
        [Fact]
        public void TransliterationPage_ConvertsThroughTheGenericConverter()
        {
            // This is an exact type comparison, so a subclass returned by the factory would fail
            // it.
            Assert.Equal(typeof(ConvertCToX), ConvertCToXFactory.createConvertCToX(1155, false).GetType());
            byte[] bytes = SAPEncoding.GetEncoding(1155, false).GetBytes("café crème");
            Assert.Equal(Encoding.ASCII.GetBytes("cafe creme"), bytes);
            Assert.Equal("cafe creme", SAPEncoding.GetEncoding(1101, false).GetString(bytes));
        }

        [Fact]
        public void UnknownCodePage_FailsWithNoObject()
        {
            // GetEncoding does not throw for page 9000. Error 128 only appears on the first
            // conversion, while the constructor given INIT_ERR_ABORT throws at once.
            SAPEncoding encoding = SAPEncoding.GetEncoding(9000, false);
            Assert.Equal(128, Assert.Throws<ConvertCCCDataException>(() => encoding.GetBytes("a")).GetError());
            Assert.Throws<ConvertCCCException>(() => new ConvertCToX(9000, false, ConvertSimpleBase.INIT_ERR_ABORT));
        }

        [Fact]
        public void GenericConverters_ReportWhereTheyStop()
        {
            char[] chars = "ab€".ToCharArray();
            var toAscii = new ConvertCToX(1101, false);
            ConvertCCCDataException e = Assert.Throws<ConvertCCCDataException>(() => toAscii.outLength(chars, 0, 3));
            Assert.Equal(2048, e.GetError());
            // "a" and "b" convert before "€" stops the run, so two input characters count as done.
            Assert.Equal(2, e.m_nInDone);
            Assert.Contains("into Ascii", e.GetText());

            var ignoring = new ConvertCToX(1101, true);
            byte[] bytes = new byte[ignoring.outLength(chars, 0, 3)];
            // With errors ignored, "€" becomes one '#' byte, so three bytes fit exactly and an
            // output of two fails with 32.
            Assert.Equal(3, ignoring.ConvertArr(chars, 0, 3, bytes, 0, 3));
            Assert.Equal(Encoding.ASCII.GetBytes("ab#"), bytes);
            Assert.Equal(32, Assert.Throws<ConvertCCCDataException>(() => ignoring.ConvertArr(chars, 0, 3, bytes, 0, 2)).GetError());

            byte[] bad = { 0x61, 0x80 };
            e = Assert.Throws<ConvertCCCDataException>(() => new ConvertXToC(1101, false).ConvertArr(bad, 0, 2, new char[2], 0, 2));
            Assert.Equal(2048, e.GetError());
            Assert.Equal(1, e.m_nInDone);
        }
    }
}
