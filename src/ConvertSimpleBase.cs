/*
 * Holds the error types raised by conversions and the native entry points behind the converters.
 * The errors form a chain: ConvertErrInfo keeps a message text, ConvertCCCErrInfo adds a numeric
 * return code, and ConvertCCCDataErrInfo adds the index of the failing input char.
 * ConvertCCCDataErrInfo also builds its message from the input and output buffers.
 * ConvertSimpleBase imports the functions of the rscp4n library, and its constructor opens the
 * native conversion object that later calls pass by pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace SAP.I18N.Rscp4n
{
    public class ConvertErrInfo : Exception
    {
        protected string m_sText;
        public ConvertErrInfo(String sText) : base(sText)
        {
            this.m_sText = sText;
        }
        /// <summary>
        /// With this constructor m_sText stays null, so GetText returns null.
        /// </summary>
        public ConvertErrInfo()
        {
        }
        public string GetText()
        {
            return m_sText;
        }
    }

    /// <summary>
    /// Adds the native return code; the five-argument constructor formats its message through
    /// initText.
    /// </summary>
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
        /// The parts are joined with no separator before sAddInfo. For example, initText("Convert",
        /// "1", "2", " x") gives "Convert failed. InCp: 1 OutCp: 2 x".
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
        public int m_nInDone;        // index of error charcater
        public ConvertCCCDataErrInfo(String message, int nRet, int nInDone)
            : base(message, nRet)
        {
            this.m_nInDone = nInDone;
        }
        private ConvertCCCDataErrInfo()
        {
        }
        public static ConvertCCCDataErrInfo createErrorCToX(String sAction,
            String acInCp, String acOutCp, int nRet, char[] cInData, byte[] bOutData, int nInDone)
        {
            String sInData = new String(cInData);
            String sFailedAtText = "character ";
            // An index at or past the end is pulled back to the last char so that sInData[nInDone]
            // exists. For "abc" with nInDone 3, the reported char is 'c' and the stored index is
            // 2.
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
            String sText2 = "In data: " + sInData + " processed " + nInDone + "\nOut data: " + sOutData;

            // sText1 becomes the action part of initText. The final text is therefore sText1, then
            // " failed. InCp: " and " OutCp: " with the display names again, then sText2 directly
            // after the out page.
            return ConvertCCCErrInfo.initText(sText1, sInCpDisplay, sOutCpDisplay, sText2);
        }
    }

    /// <summary>
    /// The native conversion object; opaque, handled only through its pointer
    /// </summary>
    public struct rscpCObj_t
    {
    }

    /// <summary>
    /// The native shortcut type of a conversion object
    /// </summary>
    internal enum rscpShortCutType_t
    {
        RSCP_NO_SHORT_CNV = 0,
        RSCP_SB2UC = 1,
        RSCP_DB2UC = 2,
        RSCP_UC2SB = 3,
        RSCP_UC2DB = 4
    }

    /// <summary>
    /// The native code page library and the opening of its conversion object
    /// </summary>
    public partial class ConvertSimpleBase
    {
        [DllImport("rscp4n")]
        internal static extern unsafe int rscpCOpenConvObj(int fromCp, int toCp, bool bIgnoreErr, rscpCObj_t** ppConvObj);
        [DllImport("rscp4n")]
        internal static extern unsafe rscpShortCutType_t rscpCGetShortCutType(rscpCObj_t* pConvObj);
        /// <summary>
        /// Converts nInLen bytes into at most nOutLen bytes; with nOutLen below 0 it only counts.
        /// </summary>
        [DllImport("rscp4n")]
        internal static extern unsafe int rscpCConvert(rscpCObj_t* pConvObj, byte* pIn, int nInLen, byte* pOut, int nOutLen, int* pnInDone, int* pnOutDone);
        [DllImport("rscp4n")]
        internal static extern unsafe int rscpCGetSingleByte2UnicodeTab(rscpCObj_t* pConvObj, char* acTab);
        [DllImport("rscp4n")]
        internal static extern unsafe int rscpCGetUnicode2SingleByteTab(rscpCObj_t* pConvObj, byte* pnUc2SbTabBuf, int* pUc2SbTabUsed);
        [DllImport("rscp4n")]
        internal static extern unsafe int rscpCGetUnicode2DoubleByteTab(rscpCObj_t* pConvObj, ushort* pnUc2ValueTab, ushort* pUc2DbTabBuf, int* pnUc2DbTabUsed);
        [DllImport("rscp4n")]
        internal static extern unsafe int rscpCGetDoubleByte2UnicodeTab(rscpCObj_t* pConvObj, byte* abLeadByte2LengthTab, char* acLeadByte2ValueTab, int* anDb2UcTab, char* acBrokenDb2UcTab);

        /// <summary>
        /// Constructor: opens the native conversion object
        /// </summary>
        /// <param name="fromCp">codepage to convert from</param>
        /// <param name="toCp">codepage to convert into</param>
        /// <param name="bIgnoreErr">Shall the conversion ignore or abort conversion errors</param>
        /// <param name="bFailOnErr">Shall initialization fail with exception in error case, else the converter stays without an object.</param>
        /// <exception cref="ConvertCCCException"> thrown if the object can't be opened and bFailOnErr is set</exception>
        internal unsafe ConvertSimpleBase(int fromCp, int toCp, bool bIgnoreErr, bool bFailOnErr)
        {
            m_fromCp = fromCp;
            m_toCp = toCp;
            m_bIgnoreErr = bIgnoreErr;
            rscpCObj_t* pConvObj;
            // A return of 0 means the object was opened into pConvObj; only then are the pointer
            // and m_bCnvObjInit stored.
            int nRet = rscpCOpenConvObj(fromCp, toCp, bIgnoreErr, &pConvObj);
            if (nRet == 0)
            {
                m_pConvObj = pConvObj;
                m_bCnvObjInit = true;
            }
            else if (bFailOnErr)
            {
                // Only with bFailOnErr does a failed open throw. Otherwise the instance silently
                // stays without a native object and m_bCnvObjInit is not set here. The message
                // text starts with a space.
                string sAction = " Failed to open the conversion object. Error code: " + nRet;
                throw new ConvertCCCException("ConvertSimpleBase::ConvertSimpleBase", Convert.ToString(fromCp), Convert.ToString(toCp), nRet, sAction);
            }
        }
    }
}
