using System;
using System.Runtime.InteropServices;

namespace SAP.I18N.Rscp4n
{
    /// <summary>
    /// Base for conversion errors; the message is kept separately so GetText returns it even when
    /// the base message differs.
    /// </summary>
    public class ConvertErrInfo : Exception
    {
        protected string m_sText;
        public ConvertErrInfo(String sText) : base(sText)
        {
            this.m_sText = sText;
        }
        public ConvertErrInfo()
        {
        }
        public string GetText()
        {
            return m_sText;
        }
    }

    public class ConvertCCCErrInfo : ConvertErrInfo
    {
        protected int m_nRet;
        public ConvertCCCErrInfo(String sAction, String sInCp, String sOutCp, int nRet, String sAddInfo)
            : base(initText(sAction, sInCp, sOutCp, sAddInfo))
        {
            this.m_nRet = nRet;
        }
        public ConvertCCCErrInfo(String message, int nRet)
            : base(message)
        {
            this.m_nRet = nRet;
        }
        protected ConvertCCCErrInfo()
        {
        }
        /// <summary>
        /// Shared message layout: "&lt;action&gt; failed. InCp: &lt;in&gt; OutCp:
        /// &lt;out&gt;&lt;addInfo&gt;", with no separator before addInfo.
        /// </summary>
        protected static String initText(String sAction, String sInCp, String sOutCp, String sAddInfo)
        {
            return sAction + " failed. InCp: " + sInCp + " OutCp: " + sOutCp + sAddInfo;
        }
        public int GetError()
        {
            return m_nRet;
        }
    }

    public class ConvertCCCDataErrInfo : ConvertCCCErrInfo
    {
        /// <summary>
        /// Index into the input array of the character where conversion stopped.
        /// </summary>
        public int m_nInDone;        // index of error charcater
        public ConvertCCCDataErrInfo(String message, int nRet, int nInDone)
            : base(message, nRet)
        {
            this.m_nInDone = nInDone;
        }
        private ConvertCCCDataErrInfo()
        {
        }
        /// <summary>
        /// Builds a data error naming the failing character; nInDone may equal the input length
        /// when the input ran out, so it is pulled back to the last character before indexing.
        /// </summary>
        public static ConvertCCCDataErrInfo createErrorCToX(String sAction,
            String acInCp, String acOutCp, int nRet, char[] cInData, byte[] bOutData, int nInDone)
        {
            String sInData = new String(cInData);
            String sFailedAtText = "character ";
            // Keeps the index inside the string; an empty input still leaves it out of range and
            // the indexing below throws.
            while (nInDone >= sInData.Length)
            {
                nInDone--;
            }
            sFailedAtText += sInData[nInDone];

            String sOutData = StrUtil.buildByteString(bOutData, 0);

            return new ConvertCCCDataErrInfo(init(sAction, sFailedAtText,
                acInCp, acOutCp, nRet, sInData, sOutData, nInDone), nRet, nInDone);
        }
        public static String init(String sAction, String sFailedAtText,
            String acInCp, String acOutCp, int nRet, String sInData, String sOutData, int nInDone)
        {
            String sInCpDisplay = ConvertSimpleBase.getCpDisplayText(acInCp);
            String sOutCpDisplay = ConvertSimpleBase.getCpDisplayText(acOutCp);
            String sText1 = "Conversion of " + sInData + " from " + sInCpDisplay + " into " + sOutCpDisplay
                + " failed at " + sFailedAtText + ".\nTechnical Information: " + sAction;
            // The whole input and the output buffer are both embedded, so messages grow with the
            // data size.
            String sText2 = "In data: " + sInData + " processed " + nInDone + "\nOut data: " + sOutData;

            // The display names take the place of the raw code page numbers in the shared layout.
            return ConvertCCCErrInfo.initText(sText1, sInCpDisplay, sOutCpDisplay, sText2);
        }
    }
}
