/*
 * Decides whether a string converts without error into the code page assigned to a language, and
 * for a few languages proposes a substitute string. The parameterless constructor fills a static
 * table of rows, each holding a language code, a filter page and a transliteration page. The
 * constructor taking a language finds its row through getLangFilter and, when a row is found,
 * builds the converters with initCnv. check then converts the whole string and treats a conversion
 * exception as failure. The table must be filled before any lookup, since getLangFilter reads it
 * directly.
 */
using System;

namespace SAP.I18N.Rscp4n
{
    /// <summary>
    /// One table row: a language code, the page its text must convert into, and a transliteration
    /// page where 0 means none.
    /// </summary>
    public class LangFilter
    {
        internal string m_lang;
        internal int m_filterCp;
        internal int m_translitCp;
        internal LangFilter(string lang, int filterCp, int translitCp)
        {
            this.m_lang = lang;
            this.m_filterCp = filterCp;
            this.m_translitCp = translitCp;
        }
    }
    public class CheckCharsetOfString
    {
        string m_lang;
        LangFilter m_langFilter;
        ConvertCToX m_filterCnv;
        ConvertCToX m_translitCnv;
        ConvertXToC m_translitbackCnv;
        /// <summary>
        /// Shared by all instances and replaced as a whole each time the parameterless constructor
        /// runs; lookups only read it.
        /// </summary>
        static LangFilter[] m_langFilters;
        internal CheckCharsetOfString(string lang)
        {
            m_lang = lang;
            LangFilter langFilter = getLangFilter(lang);
            m_langFilter = langFilter;
            if (langFilter != null)
                initCnv(langFilter);
        }
        internal CheckCharsetOfString()
        {
            // Only EN, ID, MS and DE have a nonzero transliteration page, so only they can get a
            // proposal. Every code has two letters, so an input of any other length matches no
            // row.
            m_langFilters = new LangFilter[] { 
                        new LangFilter("EN", 1101, 1155), 
                      new LangFilter("ID", 1101, 1155), 
                      new LangFilter("MS", 1101, 1155), 
                      new LangFilter("DE", 1106, 1157), 
                      new LangFilter("AF", 1100, 0), 
                      new LangFilter("CA", 1100, 0), 
                      new LangFilter("DA", 1100, 0), 
                      new LangFilter("ES", 1100, 0), 
                      new LangFilter("FI", 1100, 0), 
                      new LangFilter("FR", 1100, 0), 
                      new LangFilter("IS", 1100, 0), 
                      new LangFilter("IT", 1100, 0), 
                      new LangFilter("NL", 1100, 0), 
                      new LangFilter("NO", 1100, 0), 
                      new LangFilter("PT", 1100, 0), 
                      new LangFilter("SV", 1100, 0), 
                      new LangFilter("CS", 1401, 0), 
                      new LangFilter("HR", 1401, 0), 
                      new LangFilter("HU", 1401, 0), 
                      new LangFilter("PL", 1401, 0), 
                      new LangFilter("RO", 1401, 0), 
                      new LangFilter("SH", 1401, 0), 
                      new LangFilter("SK", 1401, 0), 
                      new LangFilter("SL", 1401, 0), 
                      new LangFilter("BG", 1500, 0), 
                      new LangFilter("RU", 1500, 0), 
                      new LangFilter("SR", 1500, 0), 
                      new LangFilter("UK", 1500, 0), 
                      new LangFilter("TR", 1610, 0), 
                      new LangFilter("EL", 1700, 0), 
                      new LangFilter("HE", 1800, 0), 
                      new LangFilter("ET", 1900, 0), 
                      new LangFilter("LT", 1900, 0), 
                      new LangFilter("LV", 1900, 0), 
                      new LangFilter("JA", 8000, 0), 
                      new LangFilter("ZF", 8300, 0), 
                      new LangFilter("ZH", 8400, 0), 
                      new LangFilter("KO", 8500, 0), 
                      new LangFilter("TH", 8600, 0), 
                      new LangFilter("AR", 8700, 0), 
		    };
        }
        /// <summary>
        /// The filter converter comes from the factory with errors not ignored and bFailOnErr
        /// false, so a bad char makes check fail. The transliteration pair is built only for a
        /// nonzero page, each with the ignore flag set.
        /// </summary>
        internal void initCnv(LangFilter filter)
        {
            m_filterCnv = ConvertCToXFactory.createConvertCToX(filter.m_filterCp, false);
            int translitCp = filter.m_translitCp;
            if (translitCp != 0)
            {
                m_translitCnv = new ConvertCToX(translitCp, true);
                m_translitbackCnv = new ConvertXToC(filter.m_filterCp, true);
            }
        }
        /// <summary>
        /// Checks whether the string fits the filter code page of the language; where it does not
        /// and the language has a transliteration page, the result proposes a string that fits.
        /// </summary>
        internal CheckInfo check(string s)
        {
            // Without a row no converters were built, so this return keeps the null converters
            // unused.
            if (m_langFilter == null)
                return new CheckInfo("No charset filter for language " + m_lang);
            char[] acIn = s.ToCharArray();
            try
            {
                // Sizing the buffer with outLength means a failure comes from a char the page
                // cannot take, not from lack of room.
                byte[] abOut = new byte[m_filterCnv.outLength(acIn, 0, acIn.Length)];
                m_filterCnv.ConvertArr(acIn, 0, acIn.Length, abOut, 0, abOut.Length);
                return CheckInfo.SUCCESS;
            }
            catch (ConvertCCCException e)
            {
                // A language without a transliteration page fails with an empty proposal.
                string proposal = "";
                if (m_translitCnv != null)
                {
                    // The proposal takes two passes: the string becomes bytes through the
                    // transliteration converter, and m_translitbackCnv, opened on the filter page,
                    // turns those bytes back into chars.
                    byte[] abTranslit = new byte[m_translitCnv.outLength(acIn, 0, acIn.Length)];
                    m_translitCnv.ConvertArr(acIn, 0, acIn.Length, abTranslit, 0, abTranslit.Length);
                    char[] acBack = new char[m_translitbackCnv.outLength(abTranslit, 0, abTranslit.Length)];
                    m_translitbackCnv.ConvertArr(abTranslit, 0, abTranslit.Length, acBack, 0, acBack.Length);
                    proposal = new string(acBack);
                }
                return new CheckInfo(false, e, proposal);
            }
        }
        /// <summary>
        /// Linear scan that returns the first row whose code equals lang when both are upper-cased,
        /// or null. Chars are compared from the last to the first. Example: for "de" against "DE",
        /// 'e' and 'E' match, then 'd' and 'D'. chr then falls to -1, so the loop breaks with same
        /// still true and the DE row is returned.
        /// </summary>
        internal LangFilter getLangFilter(string lang)
        {
            LangFilter res = null;
            int i = 0;

            if (0 < m_langFilters.Length)
            {
                while (true)
                {
                    int langLength = m_langFilters[i].m_lang.Length;
                    bool same = lang.Length == langLength;//chars same length
                    if (same)
                    {
                        int chr = langLength - 1;
                        do
                        {
                            if ((chr + 1) <= 0)
                            {
                                break;
                            }
                            same = char.ToUpperInvariant(m_langFilters[i].m_lang[chr])
                                == char.ToUpperInvariant(lang[chr]) ? same : false;   //char same case insesitive
                            chr--;
                        } while (same);     //chars same
                        if (same)
                        {
                            res = m_langFilters[i];
                            break;          //string same
                        }
                    }
                    i++;
                    if (i >= m_langFilters.Length)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return res;
        }
    }
}
