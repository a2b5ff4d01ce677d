/*
 * Runs CheckCharsetOfString for a language code over a string and reads back the CheckInfo it
 * returns: a success flag, the zero-based index of the first character that does not fit, a
 * proposal and an error text. English and German get a transliterated proposal. French gets none,
 * and an unknown language fails at position 0 with its code in the text.
 */
using SAP.I18N.Rscp4n;
using Xunit;

namespace SAP.I18N.Rscp4n.Tests
{
    [Collection("factories")]
    public class CheckCharsetTests
    {
        static CheckInfo Check(string lang, string s)
        {
            new CheckCharsetOfString();
            return new CheckCharsetOfString(lang).check(s);
        }

        [Fact]
        public void TransliteratingLanguages_ProposeAStringThatFits()
        {
            Assert.True(Check("EN", "Hello").getSuccess());
            CheckInfo info = Check("EN", "café");
            Assert.False(info.getSuccess());
            // "é" sits at index 3 of "café", so the reported position is zero-based.
            Assert.Equal(3, info.getWrongPos());
            Assert.Equal("cafe", info.getProposal());
            Assert.Contains("from code page 0 into Ascii", info.getErrText());

            Assert.True(Check("de", "Grüße").getSuccess());
            info = Check("DE", "Crème");
            Assert.Equal(2, info.getWrongPos());
            Assert.Equal("Creme", info.getProposal());
        }

        [Fact]
        public void OtherLanguages_FailWithoutAProposal()
        {
            CheckInfo info = Check("FR", "€");
            Assert.False(info.getSuccess());
            Assert.Equal("", info.getProposal());
            Assert.True(Check("JA", "日本語").getSuccess());

            info = Check("XX", "abc");
            Assert.False(info.getSuccess());
            Assert.Equal(0, info.getWrongPos());
            Assert.Contains("XX", info.getErrText());
        }
    }
}
