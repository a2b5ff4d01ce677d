using System;
using System.Runtime.InteropServices;

namespace SAP.I18N.Rscp4n
{
	/// <summary>
	/// Rscp4n exception root class
	/// </summary>
	public class ConvertException : ApplicationException
	{
		/// <summary>
		/// The exception text
		/// </summary>
		protected string m_sText;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sText">The exception text</param>
		public ConvertException(string sText) : base(sText)
		{
			m_sText = sText;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		public ConvertException()
		{
		}

		/// <summary>
		/// Gets the text
		/// </summary>
		/// <returns>The exception text</returns>
		public string GetText()
		{
			return m_sText;
		}
	}
	/// <summary>
	/// Rscp4n conversion exception
	/// </summary>
	public class ConvertCCCException : ConvertException
	{
		/// <summary>
		/// Technical 4n error code
		/// </summary>
		protected int m_nRet = 0;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sAction">converter name</param>
		/// <param name="sInCp">input codepage</param>
		/// <param name="sOutCp">output codepage</param>
		/// <param name="nRet">4n error code</param>
		/// <param name="sAddInfo">additional information</param>
		public ConvertCCCException(string sAction, string sInCp, string sOutCp, int nRet, string sAddInfo) : base(initText(sAction, sInCp, sOutCp, sAddInfo))
		{
			m_nRet = nRet;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">The exception text</param>
		/// <param name="nRet">4n error code</param>
		public ConvertCCCException(string message, int nRet) : base(message)
		{
			m_nRet = nRet;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		protected ConvertCCCException()
		{
		}

		/// <summary>
		/// Gets the error code
		/// </summary>
		/// <returns>The 4n error code</returns>
		public int GetError()
		{
			return m_nRet;
		}
		/// <summary>
		/// Initializes the exception text that is made up of several words
		/// </summary>
		/// <param name="sAction">converter name</param>
		/// <param name="sInCp">input codepage</param>
		/// <param name="sOutCp">output codepage</param>
		/// <param name="sAddInfo">additional information</param>
		/// <returns>the built exception text</returns>
		protected static string initText(string sAction, string sInCp, string sOutCp, string sAddInfo)
		{
			// sAddInfo is appended directly, with no separator in front of it.
			return sAction + " failed. InCp: " + sInCp + " OutCp: " + sOutCp + sAddInfo;
		}
	}
	/// <summary>
	/// Rscp4n internal conversion base class
	/// </summary>
	public partial class ConvertSimpleBase
	{
		/// <summary>
		/// Indicates whether the conversion object has been initialized
		/// </summary>
		protected bool m_bCnvObjInit;
		/// <summary>
		/// The native conversion object
		/// </summary>
		protected unsafe rscpCObj_t* m_pConvObj;
		/// <summary>
		/// The input codepage
		/// </summary>
		protected int m_fromCp;
		/// <summary>
		/// The output codepage
		/// </summary>
		protected int m_toCp;
		/// <summary>
		/// Ignores or aborts codepage conversion errors
		/// </summary>
		protected bool m_bIgnoreErr;

		/// <summary>
		/// used as internal character
		/// </summary>
		public static int REPL_CHAR = '#';
		/// <summary>
		/// These named flags are passed as bIgnoreErr or bFailOnErr, so calls read as intent rather
		/// than bare true or false.
		/// </summary>
		internal static bool CNV_ERR_IGNORE = true;
		internal static bool CNV_ERR_ABORT = false;
		internal static bool INIT_ERR_IGNORE = false;
		internal static bool INIT_ERR_ABORT = true;

		internal static int RSCP_NO_SHORT_CNV = 0;
		internal static int RSCP_SB2UC = 1;
		internal static int RSCP_DB2UC = 2;
		internal static int RSCP_UC2SB = 3;
		internal static int RSCP_UC2DB = 4;
		/// <summary>
		/// The Rscp4n uc platform
		/// </summary>
		protected static int m_acUcCp = 0;

		/// <summary>
		/// Do the delayed initializations if required
		/// </summary>
		/// <param name="nRet">The Rscp4n return code</param>
		/// <exception cref="ConvertCCCException"> thrown if delayed init fails.</exception>
		protected void checkShortcutLoaded(int nRet)
		{
			// Any nonzero native code becomes an exception, so the callers below only ever return
			// 0.
			if (nRet != 0)
			{
				string sAction = "Failed to load conversion shortcut. Error code: " + nRet;
				string where = "ConvertSimpleBase::checkShortcutLoaded";
				string sIn = Convert.ToString(getFromCp());
				string sOut = Convert.ToString(getToCp());
				throw new ConvertCCCException(where, sIn, sOut, nRet, sAction);
			}
		}
		/// <summary>
		/// Figures out if the converter is another converter's shortcut
		/// </summary>
		/// <returns>true if it is a shortcut</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected virtual bool isShortcut()
		{
			return false;
		}
		internal ConvertSimpleBase()
		{
		}

		internal unsafe rscpShortCutType_t GetShortcutType()
		{
			rscpShortCutType_t result = rscpCGetShortCutType(m_pConvObj);
			// This keeps the object reachable until the native call on m_pConvObj has returned.
			GC.KeepAlive(this);
			return result;
		}
		internal static string getCpDisplayText(string sInCp)
		{
			string UNICODE = "0000";
			// "0000" and "1101" get readable names; any other code page is shown by its number.
			if (sInCp.Equals(UNICODE))
			{
				return "Unicode";
			}
			else if (sInCp.Equals("1101"))
			{
				return "Ascii";
			}
			else
			{
				return "code page " + sInCp;
			}
		}
		internal int getFromCp()
		{
			return m_fromCp;
		}
		internal int getToCp()
		{
			return m_toCp;
		}
	}
	/// <summary>
	/// Rscp4n internal string utility methods
	/// </summary>
	public class StrUtil
	{
		/// <summary>
		/// Concatenates special byte data to a string
		/// </summary>
		/// <param name="bData">The byte array</param>
		/// <param name="byteIndex">The start index</param>
		/// <returns>the concatenated string</returns>
		public static string buildByteString(byte[] bData, int byteIndex)
		{
			int i;
			string sRet = "";
			if (bData != null)
			{
				for (i = byteIndex; i < bData.Length; i++)
				{
					sRet = sRet + Convert.ToString(bData[i]);
				}
			}
			return sRet;
		}
		/// <summary>
		/// Concatenates special byte data to a string
		/// </summary>
		/// <param name="bData">The byte array</param>
		/// <returns>the concatenated string</returns>
		public static string buildByteString(byte[] bData)
		{
			return buildByteString(bData, 0);
		}
	}
	/// <summary>
	/// Rscp4n internal data conversion exception
	/// </summary>
	public partial class ConvertCCCDataException : ConvertCCCException
	{
		/// <summary>
		/// Error position
		/// </summary>
		public int m_nInDone = 0;
		/// <summary>
		/// Constructor that is used by C++
		/// </summary>
		/// <param name="message">the exception message</param>
		/// <param name="nRet">4n error code</param>
		/// <param name="nInDone">number of processed input characters</param>
		public ConvertCCCDataException(string message, int nRet, int nInDone) : base(message, nRet)
		{
			m_nInDone = nInDone;
		}
		ConvertCCCDataException()
		{
		}
		/// <summary>
		/// Creates the exception text
		/// </summary>
		/// <param name="sAction">converter name</param>
		/// <param name="acInCp">input codepage</param>
		/// <param name="acOutCp">output codepage</param>
		/// <param name="nRet">4n error code</param>
		/// <param name="cInData">input data</param>
		/// <param name="bOutData">output data</param>
		/// <param name="nInDone">number of processed input characters</param>
		/// <returns>The newly created conversion exception</returns>
		public static ConvertCCCDataException createErrorCToX(string sAction, string acInCp, string acOutCp, int nRet, char[] cInData, byte[] bOutData, int nInDone)
		{
			string sFailedAtText = "character ";
			// nInDone is clamped to the last valid index, so a position at or past the end reports
			// the final character.
			var sInData = new string(cInData);
			// The loop lowers nInDone until it is a valid index.
			while (nInDone >= sInData.Length)
			{
				nInDone--;
			}
			sFailedAtText += sInData[nInDone];
			// Output bytes are listed as decimal numbers with no separator, e.g. {1, 23} gives
			// "123".
			string sOutData = StrUtil.buildByteString(bOutData, 0);
			return new ConvertCCCDataException(init(sAction, sFailedAtText, acInCp, acOutCp, nRet, sInData, sOutData, nInDone), nRet, nInDone);
		}
		/// <summary>
		/// Creates the exception text of a conversion into Unicode
		/// </summary>
		/// <param name="sAction">converter name</param>
		/// <param name="acInCp">input codepage</param>
		/// <param name="acOutCp">output codepage</param>
		/// <param name="nRet">4n error code</param>
		/// <param name="abInData">input data</param>
		/// <param name="acOutData">output data</param>
		/// <param name="nInDone">number of processed input bytes</param>
		/// <returns>The newly created conversion exception</returns>
		public static ConvertCCCDataException createErrorXToC(string sAction, string acInCp, string acOutCp, int nRet, byte[] abInData, char[] acOutData, int nInDone)
		{
			string sFailedAtText = "byte ";
			// nInDone is clamped to the last valid index, as in createErrorCToX.
			while (nInDone >= abInData.Length)
			{
				nInDone--;
			}
			sFailedAtText += abInData[nInDone];
			string sInData = StrUtil.buildByteString(abInData, 0);
			string sOutData = new string(acOutData);
			return new ConvertCCCDataException(init(sAction, sFailedAtText, acInCp, acOutCp, nRet, sInData, sOutData, nInDone), nRet, nInDone);
		}
		/// <summary>
		/// Initializes the exception text that is made up of several words
		/// </summary>
		/// <param name="sAction">converter name</param>
		/// <param name="sFailedAtText">The failed at text</param>
		/// <param name="acInCp">input codepage</param>
		/// <param name="acOutCp">output codepage</param>
		/// <param name="nRet">4n error code</param>
		/// <param name="sInData">input data</param>
		/// <param name="sOutData">output data</param>
		/// <param name="nInDone">number of processed input characters</param>
		/// <returns>the built exception text</returns>
		public static string init(string sAction, string sFailedAtText, string acInCp, string acOutCp, int nRet, string sInData, string sOutData, int nInDone)
		{
			string sText, sInCpTxt, sOutCpTxt;
			sInCpTxt = ConvertSimpleBase.getCpDisplayText(acInCp);
			sOutCpTxt = ConvertSimpleBase.getCpDisplayText(acOutCp);
			sText = "Conversion of ";
			sText += sInData + " from " + sInCpTxt;
			sText += " into ";
			sText += sOutCpTxt;
			sText += " failed at ";
			sText += sFailedAtText;
			sText += ".\nTechnical Information: ";
			sText += sAction;
			string sAddInfo = "In data: ";

			sAddInfo += sInData;
			sAddInfo += " processed ";
			sAddInfo += (nInDone);
			sAddInfo += "\nOut data: ";
			sAddInfo += sOutData;
			// The finished text has the form "Conversion of ... failed at character x. ... failed.
			// InCp: ... OutCp: ...In data: ...".
			return ConvertCCCException.initText(sText, sInCpTxt, sOutCpTxt, sAddInfo);
		}
	}
	/// <summary>
	/// Rscp4n internal data conversion from unicode operation class
	/// </summary>
	public partial class ConvertCToX : ConvertSimpleBase, IDisposable
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="toCp">codepage to convert into</param>
		/// <param name="bIgnoreErr">Shall the conversion ignore or abort conversion errors</param>
		/// <param name="bFailOnErr">Shall initialization fail with exception in error case.</param>
		internal ConvertCToX(int toCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr, [MarshalAs(UnmanagedType.U1)] bool bFailOnErr)
			: base(m_acUcCp, toCp, bIgnoreErr, bFailOnErr)
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="toCp">codepage to convert into</param>
		/// <param name="bIgnoreErr">Shall the conversion ignore or abort conversion errors</param>
		internal ConvertCToX(int toCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
			: base(m_acUcCp, toCp, bIgnoreErr, false)
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		protected ConvertCToX()
		{
		}
		private void Cleanup()
		{
		}
		/// <summary>
		/// Converts through the native conversion object; with nOutLen below 0 it only counts.
		/// </summary>
		/// <returns>The number of bytes written or counted</returns>
		/// <exception cref="ConvertCCCDataException"> thrown on error</exception>
		private unsafe int convertNative(char[] acIn, int nInBeginIndex, int nInEndIndex, byte[] abOut, int nOutBeginIndex, int nOutLen)
		{
			int nRet, nInDone, nOutDone;
			fixed (char* pIn = acIn)
			fixed (byte* pOut = abOut)
			{
				nRet = rscpCConvert(m_pConvObj, (byte*)(pIn + nInBeginIndex), (nInEndIndex - nInBeginIndex) * 2, pOut + nOutBeginIndex, nOutLen, &nInDone, &nOutDone);
			}
			GC.KeepAlive(this);
			if (nRet != 0)
			{
				// The native library counts input bytes, two for each character.
				throw ConvertCCCDataException.createErrorCToX("ConvertCToX", Convert.ToString(getFromCp()), Convert.ToString(getToCp()), nRet, acIn, abOut, nInBeginIndex + nInDone / 2);
			}
			return nOutDone;
		}
		/// <summary>
		/// Calculate the out length
		/// </summary>
		/// <param name="acIn">String in</param>
		/// <param name="nInBeginIndex">The string start positon</param>
		/// <param name="nInEndIndex">The string end position</param>
		/// <returns>The length</returns>
		internal virtual int outLength(char[] acIn, int nInBeginIndex, int nInEndIndex)
		{
			return convertNative(acIn, nInBeginIndex, nInEndIndex, null, 0, -1);
		}
		/// <summary>
		/// Converts from unicode
		/// </summary>
		/// <param name="acIn">The input data</param>
		/// <param name="nInBeginIndex">The input start position</param>
		/// <param name="nInEndIndex">The input end position</param>
		/// <param name="abOut">The output data</param>
		/// <param name="nOutBeginIndex">The output start position</param>
		/// <param name="nOutEndIndex">The output end position</param>
		/// <returns>The number of bytes written</returns>
		/// <exception cref="ConvertCCCDataException"> thrown on error</exception>
		internal virtual int ConvertArr(char[] acIn, int nInBeginIndex, int nInEndIndex, byte[] abOut, int nOutBeginIndex, int nOutEndIndex)
		{
			return convertNative(acIn, nInBeginIndex, nInEndIndex, abOut, nOutBeginIndex, nOutEndIndex - nOutBeginIndex);
		}

		/// <summary>
		/// For internal use only!!!
		/// </summary>
		/// <param name="pnUc2SbTabBuf">output table</param>
		/// <param name="pUc2SbTabUsed">output: number of non-destroyed byte positions in pnUc2SbTabBuf</param>
		/// <returns>The 4n error code</returns>
		/// <exception cref="ConvertCCCException"> thrown on error</exception>
		internal unsafe int GetUc2SbTab(byte* pnUc2SbTabBuf, int* pUc2SbTabUsed)
		{

			int result = rscpCGetUnicode2SingleByteTab(m_pConvObj, pnUc2SbTabBuf, pUc2SbTabUsed);
			checkShortcutLoaded(result);
			// This runs after the check, so the object stays alive through the native call on
			// m_pConvObj.
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// For internal use only!!!
		/// </summary>
		/// <param name="pnUc2ValueTab">output table</param>
		/// <param name="pUc2DbTabBuf">output table</param>
		/// <param name="pnUc2DbTabUsed">output: number of non-destroyed byte positions in pUc2DbTabBuf</param>
		/// <returns>The 4n error code</returns>
		/// <exception cref="ConvertCCCException"> thrown on error</exception>
		internal unsafe int GetUc2DbTab(ushort* pnUc2ValueTab, ushort* pUc2DbTabBuf, int* pnUc2DbTabUsed)
		{


			int result = rscpCGetUnicode2DoubleByteTab(m_pConvObj, pnUc2ValueTab, pUc2DbTabBuf, pnUc2DbTabUsed);
			checkShortcutLoaded(result);
			GC.KeepAlive(this);
			return result;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Rscp4n internal data conversion to unicode operation class
	/// </summary>
	public partial class ConvertXToC : ConvertSimpleBase, IDisposable
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fromCp">codepage to convert from</param>
		/// <param name="bIgnoreErr">Shall the conversion ignore or abort conversion errors</param>
		/// <param name="bFailOnErr">Shall initialization fail with exception in error case.</param>
		internal ConvertXToC(int fromCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr, [MarshalAs(UnmanagedType.U1)] bool bFailOnErr)
			: base(fromCp, m_acUcCp, bIgnoreErr, bFailOnErr)
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fromCp">codepage to convert from</param>
		/// <param name="bIgnoreErr">Shall the conversion ignore or abort conversion errors</param>
		internal ConvertXToC(int fromCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
			: base(fromCp, m_acUcCp, bIgnoreErr, false)
		{
		}

		private void Cleanup()
		{
		}
		/// <summary>
		/// Converts through the native conversion object; with nOutLen below 0 it only counts.
		/// </summary>
		/// <returns>The number of characters written or counted</returns>
		/// <exception cref="ConvertCCCDataException"> thrown on error</exception>
		private unsafe int convertNative(byte[] abIn, int nInBeginIndex, int nInEndIndex, char[] acOut, int nOutBeginIndex, int nOutLen)
		{
			int nRet, nInDone, nOutDone;
			fixed (byte* pIn = abIn)
			fixed (char* pOut = acOut)
			{
				nRet = rscpCConvert(m_pConvObj, pIn + nInBeginIndex, nInEndIndex - nInBeginIndex, (byte*)(pOut + nOutBeginIndex), nOutLen * 2, &nInDone, &nOutDone);
			}
			GC.KeepAlive(this);
			if (nRet != 0)
			{
				throw ConvertCCCDataException.createErrorXToC("ConvertXToC", Convert.ToString(getFromCp()), Convert.ToString(getToCp()), nRet, abIn, acOut, nInBeginIndex + nInDone);
			}
			// The native library counts output bytes, two for each character.
			return nOutDone / 2;
		}
		/// <summary>
		/// Calculate the out length
		/// </summary>
		/// <param name="abIn">The input data</param>
		/// <param name="nInBeginIndex">The input start position</param>
		/// <param name="nInEndIndex">The input end position</param>
		/// <returns>The length</returns>
		internal virtual int outLength(byte[] abIn, int nInBeginIndex, int nInEndIndex)
		{
			return convertNative(abIn, nInBeginIndex, nInEndIndex, null, 0, -1);
		}
		/// <summary>
		/// Converts into unicode
		/// </summary>
		/// <param name="abIn">The input data</param>
		/// <param name="nInBeginIndex">The input start position</param>
		/// <param name="nInEndIndex">The input end position</param>
		/// <param name="acOut">The output data</param>
		/// <param name="nOutBeginIndex">The output start position</param>
		/// <param name="nOutEndIndex">The output end position</param>
		/// <returns>The number of characters written</returns>
		/// <exception cref="ConvertCCCDataException"> thrown on error</exception>
		internal virtual int ConvertArr(byte[] abIn, int nInBeginIndex, int nInEndIndex, char[] acOut, int nOutBeginIndex, int nOutEndIndex)
		{
			return convertNative(abIn, nInBeginIndex, nInEndIndex, acOut, nOutBeginIndex, nOutEndIndex - nOutBeginIndex);
		}
		/// <summary>
		/// For internal use only!!!
		/// </summary>
		/// <param name="acTab">output table</param>
		/// <returns>The 4n error code</returns>
		/// <exception cref="ConvertCCCException"> thrown on error</exception>
		internal unsafe int GetSb2UcTab(char* acTab)
		{
			int ret;
			ret = rscpCGetSingleByte2UnicodeTab(m_pConvObj, acTab);

			checkShortcutLoaded(ret);
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// For internal use only!!!
		/// </summary>
		/// <param name="abLeadByte2LengthTab">output table: length of the sequence of each lead byte</param>
		/// <param name="acLeadByte2ValueTab">output table: character of each lead byte of length 1</param>
		/// <param name="anDb2UcTab">output table: code point of each two-byte sequence</param>
		/// <param name="acBrokenDb2UcTab">output table: character of each lead byte's broken sequence</param>
		/// <returns>The 4n error code</returns>
		/// <exception cref="ConvertCCCException"> thrown on error</exception>
		internal unsafe int GetDb2UcTab(byte* abLeadByte2LengthTab, char* acLeadByte2ValueTab, int* anDb2UcTab, char* acBrokenDb2UcTab)
		{
			int ret;
			ret = rscpCGetDoubleByte2UnicodeTab(m_pConvObj, abLeadByte2LengthTab, acLeadByte2ValueTab, anDb2UcTab, acBrokenDb2UcTab);

			checkShortcutLoaded(ret);
			GC.KeepAlive(this);
			return ret;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Rscp4n internal shortcut class for unicode to ABAP single byte conversions
	/// </summary>
	public class ConvertUc2Sb : ConvertCToX
	{
		private byte[] m_abUc2SbTab;
		/// <summary>
		/// Figures out if the converter is another converters shortcut
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool isShortcut()
		{
			return true;
		}
		internal ConvertUc2Sb(int sInCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr, byte[] abUc2SbTab)
			: base(sInCp, bIgnoreErr)
		{
			// fail stays true only if an assignment throws, and then the base object is disposed
			// before the exception leaves the constructor.
			bool fail = true;
			try
			{
				m_abUc2SbTab = abUc2SbTab;
				fail = false;
			}
			finally
			{
				if (fail)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// The code shortcut unicode to SB
		/// </summary>
		/// <param name="acIn">The input data</param>
		/// <param name="nInBeginIndex">The input start position</param>
		/// <param name="nInEndIndex">The input end position</param>
		/// <param name="abOut">The output data</param>
		/// <param name="nOutBeginIndex">The output start position</param>
		/// <param name="nOutEndIndex">The output end position</param>
		/// <returns>The returned length is not bigger than len. It is normally identical to len unless: IgnoreConversionErrors is set or an error occured,
		///  In the error-cases, the call returns the number of bytes occupied up to the point of error.</returns>
		/// <exception cref="ConvertCCCDataException"> thrown on error</exception>
		internal override int ConvertArr(char[] acIn, int nInBeginIndex, int nInEndIndex, byte[] abOut, int nOutBeginIndex, int nOutEndIndex)
		{
			int j;
			int ii, oo, len;
			byte c;
			int cp;
			// The input is never read past nInEndIndex, and output is written only as far as it
			// has room: exactly min(inLen, oo) characters are converted before any length error is
			// raised.
			int inLen = nInEndIndex - nInBeginIndex;
			oo = nOutEndIndex - nOutBeginIndex;
			if (inLen > oo)
			{
				len = oo;
			}
			else
			{
				len = inLen;
			}

			string from;
			string to;
			int toSbTabLen = m_abUc2SbTab.Length;
			// Each UTF-16 unit maps to exactly one byte, so input index j and output index j move
			// together.
			for (j = 0; j < len; ++j)
			{
				ii = j + nInBeginIndex;
				cp = acIn[ii];
				// Code points at or past the table's end are never looked up; they become
				// REPL_CHAR, so the table only has to cover the low range the code page uses.
				if (cp < toSbTabLen)
				{
					c = m_abUc2SbTab[cp];
				}
				else
				{
					c = (byte) REPL_CHAR;
				}
				// A result of REPL_CHAR counts as unmappable unless the input itself was that
				// character. Because REPL_CHAR is a public mutable static, changing it changes
				// this test for every converter.
				if (c == REPL_CHAR && cp != REPL_CHAR && !m_bIgnoreErr)
				{
					from = Convert.ToString(getFromCp());
					to = Convert.ToString(getToCp());
					// Code 2048 marks an unmappable character; its index ii is passed as the
					// failing position.
					throw ConvertCCCDataException.createErrorCToX("ConvertSb2U", from, to, 2048, acIn, abOut, ii);
				}
				// In ignore mode the replacement byte is stored and the loop carries on.
				abOut[nOutBeginIndex + j] = c;
			}
			// The output that fits has already been written when code 32 is raised; oo is the
			// count that was converted, so the first input not done is nInBeginIndex + oo.
			if (inLen > oo)
			{
				string sAction = "ConvertSb2U";
				from = Convert.ToString(getFromCp());
				to = Convert.ToString(getToCp());
				throw ConvertCCCDataException.createErrorCToX(sAction, from, to, 32, acIn, abOut, nInBeginIndex + oo);
			}
			return len;
		}
		/// <summary>
		/// Calculate the out length
		/// </summary>
		/// <param name="acIn">String in</param>
		/// <param name="nInBeginIndex">The string start positon</param>
		/// <param name="nInEndIndex">The string end position</param>
		/// <returns>The length</returns>
		internal override int outLength(char[] acIn, int nInBeginIndex, int nInEndIndex)
		{
			// One byte per input character, matching ConvertArr.
			return (nInEndIndex - nInBeginIndex);
		}
	}
	/// <summary>
	/// Rscp4n internal shortcut class for unicode to ABAP double byte conversions
	/// </summary>
	public class ConvertUc2Db : ConvertCToX
	{
		private char[] m_anUc2ValueTab;
		private char[] m_anUc2DbTab;
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool isShortcut()
		{
			return true;
		}

		internal ConvertUc2Db(int sInCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr, char[] anUc2ValueTab, char[] anUc2DbTab)
			: base(sInCp, bIgnoreErr)
		{
			bool fail = true;
			try
			{
				m_anUc2ValueTab = anUc2ValueTab;
				m_anUc2DbTab = anUc2DbTab;
				fail = false;
			}
			finally
			{
				if (fail)
				{
					base.Dispose(true);
				}
			}
		}
		internal override int ConvertArr(char[] acIn, int nInBeginIndex, int nInEndIndex, byte[] abOut, int nOutBeginIndex, int nOutEndIndex)
		{
			int j, jOut;
			int i, iNext;

			i = nInBeginIndex;
			jOut = nOutBeginIndex;
			int cp, cpNext;
			// This reads one character ahead, so a surrogate pair can be seen as a whole. Past the
			// end, cpNext is 0, which never passes the low-surrogate test.
			if (nInBeginIndex + 1 < nInEndIndex)
			{
				cp = acIn[i];
				cpNext = acIn[i + 1];
			}
			else if (nInBeginIndex < nInEndIndex)
			{
				cp = acIn[i];
				cpNext = 0;
			}
			else
			{
				return 0;
			}
			iNext = i + 1;
			// j always points to the slot after jOut, where the second byte of a two-byte value
			// goes. Both indexes move by the same amount.
			j = jOut + 1;
			bool bOutTooSmall = false;
			while (true)
			{
				int cpCur = cp;
				int mapped;
				// Masking with 0xf800 picks out the whole surrogate range 0xD800..0xDFFF; anything
				// else is a BMP character looked up directly.
				if ((cp & 0xf800) != 0xD800)
				{
					int val = m_anUc2ValueTab[cp];
					// Table values below 256 give one output byte. Higher values give two, high
					// byte first, e.g. 0x8140 becomes 0x81, 0x40.
					if (val < 256)
					{
						// The output bounds are checked before writing, so a partly written
						// character is never left behind.
						if (jOut >= nOutEndIndex)
						{
							bOutTooSmall = true;
							break;
						}

						byte dbVal;
						dbVal = (byte) val;
						abOut[jOut] = dbVal;

						jOut++;
						j++;
						// mapped is zero only when the byte written equals REPL_CHAR; a two-byte
						// result always counts as mapped.
						mapped = dbVal ^ REPL_CHAR;
					}
					else
					{
						byte dbValHigh;
						byte dbVal;
						dbValHigh = (byte)(val >> 8);
						dbVal = (byte) val;
						if (j >= nOutEndIndex)
						{
							bOutTooSmall = true;
							break;
						}
						abOut[jOut] = dbValHigh;
						abOut[j] = dbVal;
						jOut += 2;
						j += 2;
						mapped = 1;
					}
					i += 1;
					iNext += 1;
					cp = cpNext;
					cpNext = (iNext < nInEndIndex) ? acIn[iNext] : 0;
				}
				else if (((cp & 0xdc00) == 0xD800) && ((cpNext & 0xdc00) == 0xDC00))
				{
					// For a high surrogate the value table holds a block number, and each block is
					// 1024 entries of the second table. Because 0xDC00 is a multiple of 1024,
					// cpNext % 1024 is the low surrogate's offset. For example, block 3 with low
					// surrogate 0xDC05 gives index 3*1024 + 5 = 3077.
					int val = m_anUc2ValueTab[cp] * 1024;
					int lowOffset = cpNext % 1024;
					int val2 = m_anUc2DbTab[lowOffset + val];
					if (val2 < 256)
					{
						if (jOut >= nOutEndIndex)
						{
							bOutTooSmall = true;
							break;
						}
						byte dbVal;
						dbVal = (byte) val2;
						abOut[jOut] = dbVal;
						jOut++;
						j++;
						mapped = dbVal ^ REPL_CHAR;
					}
					else
					{
						byte dbValHigh;
						byte dbVal;
						dbValHigh = (byte)(val2 >> 8);
						dbVal = (byte) val2;
						if (j >= nOutEndIndex)
						{
							bOutTooSmall = true;
							break;
						}
						abOut[jOut] = dbValHigh;
						abOut[j] = dbVal;
						jOut += 2;
						j += 2;
						mapped = 1;
					}
					i += 2;
					iNext += 2;
					// After a pair, both look-ahead values are reloaded from the new position. The
					// value 0 means there is no further input.
					if (iNext < nInEndIndex)
					{
						cp = acIn[i];
						cpNext = acIn[iNext];
					}
					else if (i < nInEndIndex)
					{
						cp = acIn[i];
						cpNext = 0;
					}
					else
					{
						cp = 0;
						cpNext = 0;
					}
				}
				else
				{
					// A lone or reversed surrogate cannot be mapped. It always becomes REPL_CHAR
					// and is reported as unmapped.
					if (jOut >= nOutEndIndex)
					{
						bOutTooSmall = true;
						break;
					}
					abOut[jOut] = (byte) REPL_CHAR;
					jOut++;
					j++;
					mapped = 0;
					i += 1;
					iNext += 1;
					cp = cpNext;
					cpNext = (iNext < nInEndIndex) ? acIn[iNext] : 0;
				}
				// The input index has already moved past the character, so i - 1 is reported.
				// After a pair, this lands on the low surrogate.
				if (!m_bIgnoreErr && mapped == 0 && cpCur != REPL_CHAR)
				{
					string from;
					string to;
					from = Convert.ToString(getFromCp());
					to = Convert.ToString(getToCp());
					throw ConvertCCCDataException.createErrorCToX("ConvertUc2Db", from, to, 2048, acIn, abOut, i - 1);
				}
				// The loop ends only here or on a bounds break. An empty range returned 0 earlier.
				if (i >= nInEndIndex)
					break;
			}
			// Code 32 means the output buffer was too small; i is the first input index that was
			// not converted.
			if (bOutTooSmall && i < nInEndIndex)
			{
				string from;
				string to;
				from = Convert.ToString(getFromCp());
				to = Convert.ToString(getToCp());
				throw ConvertCCCDataException.createErrorCToX("ConvertUc2Db", from, to, 32, acIn, abOut, i);
			}
			// Returns the number of bytes written, which may be up to twice the number of input
			// characters.
			return jOut - nOutBeginIndex;
		}
		/// <summary>
		/// This mirrors ConvertArr's sizing step by step, so its result is exactly the buffer
		/// ConvertArr needs for the same range. Keep the two in step.
		/// </summary>
		internal override int outLength(char[] acIn, int nInBeginIndex, int nInEndIndex)
		{
			int i, iNext, iOut;

			i = nInBeginIndex;
			iOut = 0;
			int cp, cpNext;
			if (nInBeginIndex + 1 < nInEndIndex)
			{
				cp = acIn[nInBeginIndex];
				cpNext = acIn[nInBeginIndex + 1];
			}
			else if (nInBeginIndex < nInEndIndex)
			{
				cp = acIn[nInBeginIndex];
				cpNext = 0;
			}
			else
			{
				return 0;
			}
			iNext = i + 1;
			while (true)
			{
				if ((cp & 0xf800) != 0xD800)
				{
					if (m_anUc2ValueTab[cp] < 256)
					{
						iOut += 1;
					}
					else
					{
						iOut += 2;
					}
					++i;
					++iNext;
					cp = cpNext;
					cpNext = (iNext < nInEndIndex) ? acIn[iNext] : 0;
				}
				else if (((cp & 0xdc00) == 0xD800) && ((cpNext & 0xdc00) == 0xDC00))
				{
					int val = m_anUc2DbTab[m_anUc2ValueTab[cp] * 1024 + cpNext % 1024];
					if (val < 256)
					{
						iOut += 1;
					}
					else
					{
						iOut += 2;
					}
					i += 2;
					iNext += 2;
					if (iNext < nInEndIndex)
					{
						cp = acIn[i];
						cpNext = acIn[iNext];
					}
					else
					{
						// A pair at the very end of the input leaves nothing to read, so the loop
						// stops here.
						if (i >= nInEndIndex)
							break;

						cp = acIn[i];
						cpNext = 0;
					}
				}
				else
				{
					// An unpaired surrogate takes one byte, the replacement character.
					iOut += 1;
					++i;
					++iNext;
					cp = cpNext;
					cpNext = (iNext < nInEndIndex) ? acIn[iNext] : 0;
				}
				if (i >= nInEndIndex)
					break;
			}
			return iOut;
		}
	}
	/// <summary>
	/// Rscp4n internal shortcut class for ABAP single byte to unicode conversions
	/// </summary>
	public class ConvertSb2Uc : ConvertXToC
	{
		private char[] m_acSb2UcTab;
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool isShortcut()
		{
			return true;
		}

		internal ConvertSb2Uc(int sInCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr, char[] acSb2UcTab)
			: base(sInCp, bIgnoreErr)
		{
			bool fail = true;
			try
			{
				m_acSb2UcTab = acSb2UcTab;
				fail = false;
			}
			finally
			{
				if (fail)
				{
					base.Dispose(true);
				}
			}
		}
		internal override int outLength(byte[] abIn, int nInBeginIndex, int nInEndIndex)
		{
			return (nInEndIndex - nInBeginIndex);
		}

		internal override int ConvertArr(byte[] abIn, int nInBeginIndex, int nInEndIndex, char[] acOut, int nOutBeginIndex, int nOutEndIndex)
		{
			int j, jOut;
			int ii, oo, len;
			byte c;
			int inLen = nInEndIndex - nInBeginIndex;
			oo = nOutEndIndex - nOutBeginIndex;
			if (inLen > oo)
			{
				len = oo;
			}
			else
			{
				len = inLen;
			}
			char cOut;
			for (j = 0; j < len; ++j)
			{
				ii = j + nInBeginIndex;
				jOut = j + nOutBeginIndex;
				c = abIn[ii];
				// The table is indexed by a byte value, so it needs at least 256 entries.
				cOut = m_acSb2UcTab[c];
				// An input byte equal to REPL_CHAR may map to REPL_CHAR without being treated as
				// an error.
				if (cOut == REPL_CHAR && c != REPL_CHAR && !m_bIgnoreErr)
				{
				
					string from;
					string to;
					from = Convert.ToString(getFromCp());
					to = Convert.ToString(getToCp());
					throw ConvertCCCDataException.createErrorXToC("ConvertUc2Sb", from, to, 2048, abIn, acOut, ii);
				}
				acOut[jOut] = cOut;
			}
			if (inLen > oo)
			{
				string from;
				string to;
				from = Convert.ToString(getFromCp());
				to = Convert.ToString(getToCp());
				// oo characters were written before this error, so byte nInBeginIndex + oo is the
				// first not done.
				throw ConvertCCCDataException.createErrorXToC("ConvertUc2Sb", from, to, 32, abIn, acOut, nInBeginIndex + oo);
			}
			return len;
		}
	}

	/// <summary>
	/// Rscp4n internal shortcut class for ABAP double byte to unicode conversions
	/// </summary>
	public unsafe class ConvertDb2Uc : ConvertXToC
	{
		private byte[] m_abLeadByte2LengthTab;
		private char[] m_acLeadByte2ValueTab;
		private int* m_anDb2UcTab;
		private char[] m_acBrokenDb2UcTab;
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool isShortcut()
		{
			return true;
		}

		internal ConvertDb2Uc(int sInCp, [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr, byte[] abLeadByte2LengthTab, char[] acLeadByte2ValueTab, int* anDb2UcTab, char[] acBrokenDb2UcTab)
			: base(sInCp, bIgnoreErr)
		{
			bool fail = true;
			try
			{
				m_abLeadByte2LengthTab = abLeadByte2LengthTab;
				m_acLeadByte2ValueTab = acLeadByte2ValueTab;
				m_anDb2UcTab = anDb2UcTab;
				m_acBrokenDb2UcTab = acBrokenDb2UcTab;
				fail = false;
			}
			finally
			{
				if (fail)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Looks up the sequence at nIndex in the tables. A lead byte of length 2 takes the next
		/// byte; cut off by the input end, it gives the lead byte's broken character.
		/// </summary>
		/// <param name="nLen">output: the number of input bytes of the sequence</param>
		/// <returns>The code point</returns>
		private int lookUp(byte[] abIn, int nIndex, int nInEndIndex, out int nLen)
		{
			byte lead = abIn[nIndex];
			nLen = 1;
			if (m_abLeadByte2LengthTab[lead] != 2)
			{
				return m_acLeadByte2ValueTab[lead];
			}
			if (nIndex + 1 >= nInEndIndex)
			{
				return m_acBrokenDb2UcTab[lead];
			}
			nLen = 2;
			return m_anDb2UcTab[lead << 8 | abIn[nIndex + 1]];
		}
		/// <summary>
		/// Counts exactly what ConvertArr writes: a character for each sequence, a surrogate pair
		/// for a code point past 0xFFFF.
		/// </summary>
		internal override int outLength(byte[] abIn, int nInBeginIndex, int nInEndIndex)
		{
			int nOut = 0;
			int nLen;
			for (int i = nInBeginIndex; i < nInEndIndex; i += nLen)
			{
				nOut += lookUp(abIn, i, nInEndIndex, out nLen) > 0xFFFF ? 2 : 1;
			}
			return nOut;
		}

		internal override int ConvertArr(byte[] abIn, int nInBeginIndex, int nInEndIndex, char[] acOut, int nOutBeginIndex, int nOutEndIndex)
		{
			int jOut = nOutBeginIndex;
			int nLen;
			for (int i = nInBeginIndex; i < nInEndIndex; i += nLen)
			{
				int cp = lookUp(abIn, i, nInEndIndex, out nLen);
				int nChars = cp > 0xFFFF ? 2 : 1;
				// Code 32: the output is too small, and what came before i is already written.
				// Code 2048: a REPL_CHAR from the tables for an input byte that wasn't that
				// character.
				int nRet = jOut + nChars > nOutEndIndex ? 32 : (cp == REPL_CHAR && abIn[i] != REPL_CHAR && !m_bIgnoreErr ? 2048 : 0);
				if (nRet != 0)
				{
					string from = Convert.ToString(getFromCp());
					string to = Convert.ToString(getToCp());
					throw ConvertCCCDataException.createErrorXToC("ConvertDb2Uc", from, to, nRet, abIn, acOut, i);
				}
				if (nChars == 2)
				{
					cp -= 0x10000;
					acOut[jOut++] = (char)(0xD800 | (cp >> 10));
					acOut[jOut++] = (char)(0xDC00 | (cp & 0x3FF));
				}
				else
				{
					acOut[jOut++] = (char) cp;
				}
			}
			return jOut - nOutBeginIndex;
		}
	}

	/// <summary>
	/// Rscp4n internal shortcut base class
	/// </summary>
	public abstract class ShortcutBase
	{
		/// <summary>
		/// 4n codepage
		/// </summary>
		private int m_sCp;
		/// <summary>
		/// Indicates whether the conversion table has been loaded
		/// </summary>
		private bool m_bTabLoaded;
		/// <summary>
		/// Indicates whether attempt has already been made to load the conversion table
		/// </summary>
		private bool m_bTabLoadTried;
		/// <summary>
		/// The native shortcut types of conversions from unicode into single and double byte
		/// </summary>
		internal enum ShortcutType
		{
			sctfromSBCs = rscpShortCutType_t.RSCP_UC2SB,
			sctfromDBCs = rscpShortCutType_t.RSCP_UC2DB
		}
		[return: MarshalAs(UnmanagedType.U1)]
		internal abstract bool loadTab();

		internal abstract ConvertSimpleBase createConverter([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr);


		internal ShortcutBase(int cp)
		{
			m_sCp = cp;
			m_bTabLoaded = false;
			m_bTabLoadTried = false;
		}
		internal int getCodepage()
		{
			return m_sCp;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool isTabLoaded()
		{
			return m_bTabLoaded;
		}
		internal void setTabLoaded([MarshalAs(UnmanagedType.U1)] bool isTabLoaded)
		{
			m_bTabLoaded = isTabLoaded;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool isTabLoadTried()
		{
			return m_bTabLoadTried;
		}
		internal void setTabLoadTried([MarshalAs(UnmanagedType.U1)] bool isTabLoadTried)
		{
			m_bTabLoadTried = isTabLoadTried;
		}
	}

	/// <summary>
	/// Rscp4n internal unicode to ABAP single byte shortcut conversion class
	/// </summary>
	public partial class ShortcutUc2Sb : ShortcutBase, IDisposable
	{
		private byte[] m_abUc2SbTab;
		internal ShortcutUc2Sb(int sCp)
			: base(sCp)
		{
		}
		private void Cleanup()
		{
		}
		/// <summary>
		/// Loads the table from the native library, once; of the table only the used part is kept.
		/// </summary>
		/// <returns>false if the table could not be loaded</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override unsafe bool loadTab()
		{
			setTabLoadTried(true);
			byte[] abUc2SbTab = new byte[0x10000];
			int nUsed;
			try
			{
				fixed (byte* pTab = abUc2SbTab)
				{
					new ConvertCToX(getCodepage(), ConvertSimpleBase.CNV_ERR_IGNORE).GetUc2SbTab(pTab, &nUsed);
				}
			}
			catch (ConvertCCCException)
			{
				return false;
			}
			Array.Resize(ref abUc2SbTab, nUsed);
			m_abUc2SbTab = abUc2SbTab;
			setTabLoaded(true);
			return true;
		}
		internal override ConvertSimpleBase createConverter([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
		{
			// Returns null when the table is not loaded. The converter shares the array rather
			// than copying it.
			ConvertUc2Sb converter = null;
			if (isTabLoaded())
			{

				converter = new ConvertUc2Sb(getCodepage(), bIgnoreErr, m_abUc2SbTab);
			}
			return converter;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Rscp4n internal unicode to ABAP double byte shortcut conversion class
	/// </summary>
	public partial class ShortcutUc2Db : ShortcutBase, IDisposable
	{
		private char[] m_anUc2ValueTab;
		private char[] m_anUc2DbTab;
		internal ShortcutUc2Db(int sCp)
			: base(sCp)
		{
			this.m_anUc2DbTab = null;
		}
		private void Cleanup()
		{
			this.m_anUc2DbTab = null;
		}
		/// <summary>
		/// Loads the tables from the native library, once: the value table for every code unit,
		/// and the used part of the table of blocks for surrogate pairs.
		/// </summary>
		/// <returns>false if the tables could not be loaded</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override unsafe bool loadTab()
		{
			setTabLoadTried(true);
			char[] anUc2ValueTab = new char[0x10000];
			// One block of 1024 for each high surrogate at the most
			char[] anUc2DbTab = new char[0x100000];
			int nUsed;
			try
			{
				fixed (char* pValueTab = anUc2ValueTab, pDbTab = anUc2DbTab)
				{
					new ConvertCToX(getCodepage(), ConvertSimpleBase.CNV_ERR_IGNORE).GetUc2DbTab((ushort*) pValueTab, (ushort*) pDbTab, &nUsed);
				}
			}
			catch (ConvertCCCException)
			{
				return false;
			}
			Array.Resize(ref anUc2DbTab, nUsed);
			m_anUc2ValueTab = anUc2ValueTab;
			m_anUc2DbTab = anUc2DbTab;
			setTabLoaded(true);
			return true;
		}
		internal override ConvertSimpleBase createConverter([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
		{
			// Returns null when the tables are not loaded. Both arrays are shared with the
			// converter.
			ConvertUc2Db converter = null;
			if (isTabLoaded())
			{

				converter = new ConvertUc2Db(getCodepage(), bIgnoreErr, m_anUc2ValueTab, m_anUc2DbTab);
			}
			return converter;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.m_anUc2DbTab = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Rscp4n internal ABAP single byte to unicode shortcut conversion class
	/// </summary>
	public partial class ShortcutSb2Uc : ShortcutBase, IDisposable
	{
		private char[] m_acSb2UcTab;
		internal ShortcutSb2Uc(int sCp)
			: base(sCp)
		{
		}
		private void Cleanup()
		{
			if (m_acSb2UcTab != null)
			{
				m_acSb2UcTab = null;
			}
		}
		/// <summary>
		/// Loads the table of the 256 byte values from the native library, once.
		/// </summary>
		/// <returns>false if the table could not be loaded</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override unsafe bool loadTab()
		{
			setTabLoadTried(true);
			char[] acSb2UcTab = new char[256];
			try
			{
				fixed (char* pTab = acSb2UcTab)
				{
					new ConvertXToC(getCodepage(), ConvertSimpleBase.CNV_ERR_IGNORE).GetSb2UcTab(pTab);
				}
			}
			catch (ConvertCCCException)
			{
				return false;
			}
			m_acSb2UcTab = acSb2UcTab;
			setTabLoaded(true);
			return true;
		}
		internal override ConvertSimpleBase createConverter([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
		{
			// Returns null when the table is not loaded.
			ConvertSb2Uc converter = null;
			if (isTabLoaded())
			{

				converter = new ConvertSb2Uc(getCodepage(), bIgnoreErr, m_acSb2UcTab);
			}
			return converter;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (m_acSb2UcTab != null)
				{
					m_acSb2UcTab = null;
				}
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// Rscp4n internal ABAP double byte to unicode shortcut conversion class
	/// </summary>
	public unsafe partial class ShortcutDb2Uc : ShortcutBase, IDisposable
	{
		private byte[] m_abLeadByte2LengthTab;
		private char[] m_acLeadByte2ValueTab;
		private int* m_pnDb2UcTab;
		private char[] m_acBrokenDb2UcTab;
		internal ShortcutDb2Uc(int sCp)
			: base(sCp)
		{
			// 0x40000 bytes hold 65536 ints. The converters built below get this raw pointer, not
			// a copy, so they must not be used after Cleanup frees it.
			m_pnDb2UcTab = (int*) Marshal.AllocHGlobal(0x40000).ToPointer();
			GC.KeepAlive(this);
		}
		private void Cleanup()
		{
			int* ptr = m_pnDb2UcTab;
			if (ptr != null)
			{

				// The pointer is nulled after being freed, so a second Cleanup does nothing.
				Marshal.FreeHGlobal((IntPtr) ptr);
				m_pnDb2UcTab = null;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Loads the tables from the native library, once; the two-byte table goes into the
		/// memory the constructor allocated.
		/// </summary>
		/// <returns>false if the tables could not be loaded</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool loadTab()
		{
			setTabLoadTried(true);
			byte[] abLeadByte2LengthTab = new byte[256];
			char[] acLeadByte2ValueTab = new char[256];
			char[] acBrokenDb2UcTab = new char[256];
			try
			{
				fixed (byte* pLengthTab = abLeadByte2LengthTab)
				fixed (char* pValueTab = acLeadByte2ValueTab, pBrokenTab = acBrokenDb2UcTab)
				{
					new ConvertXToC(getCodepage(), ConvertSimpleBase.CNV_ERR_IGNORE).GetDb2UcTab(pLengthTab, pValueTab, m_pnDb2UcTab, pBrokenTab);
				}
			}
			catch (ConvertCCCException)
			{
				return false;
			}
			m_abLeadByte2LengthTab = abLeadByte2LengthTab;
			m_acLeadByte2ValueTab = acLeadByte2ValueTab;
			m_acBrokenDb2UcTab = acBrokenDb2UcTab;
			setTabLoaded(true);
			return true;
		}
		internal override ConvertSimpleBase createConverter([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
		{
			ConvertDb2Uc converter = null;
			if (isTabLoaded())
			{

				// Returns null until the tables are loaded; callers must check for null.
				converter = new ConvertDb2Uc(getCodepage(), bIgnoreErr, m_abLeadByte2LengthTab, m_acLeadByte2ValueTab, m_pnDb2UcTab, m_acBrokenDb2UcTab);
			}
			return converter;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Rscp4n internal shortcut class for unicode to big endian unicode conversions
	/// </summary>
	public class ConvertUc2BE : ConvertCToX
	{
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool isShortcut()
		{
			return true;
		}

		internal ConvertUc2BE([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
			: base(4102, bIgnoreErr) // 4102 = 0x1006
		{
		}
		internal override int ConvertArr(char[] acIn, int nInBeginIndex, int nInEndIndex, byte[] abOut, int nOutBeginIndex, int nOutEndIndex)
		{
			int j, jOut;


			int i, oo, len;
			char c;
			int inLen = nInEndIndex - nInBeginIndex;
			// Each character takes two output bytes, so oo counts whole characters. An odd byte
			// count leaves the last byte unused.
			oo = (nOutEndIndex - nOutBeginIndex) / 2;
			if (inLen > oo)
			{
				len = oo;
			}
			else
			{
				len = inLen;
			}
			for (j = 0; j < len; ++j)
			{
				i = j + nInBeginIndex;
				c = acIn[i];
				// The high byte is written first, e.g. 'A' (0x0041) becomes 0x00, 0x41.
				int high = c >> 8;
				high &= 0xff;
				int low = c;
				low &= 0xff;
				byte o1 = (byte) high;
				byte o2 = (byte) low;
				jOut = nOutBeginIndex + j * 2;


				abOut[jOut] = o1;
				abOut[jOut + 1] = o2;
			}
			if (inLen > oo)
			{
				string from;
				string to;
				from = Convert.ToString(getFromCp());
				to = Convert.ToString(getToCp());
				outLength(acIn, nInBeginIndex, nInEndIndex);
				// oo characters, that is oo*2 bytes, were written before this error.
				throw ConvertCCCDataException.createErrorCToX("ConvertUc2BE", from, to, 32, acIn, abOut, nInBeginIndex + oo);
			}
			// Returns bytes, not characters.
			return len * 2;
		}
		internal override int outLength(char[] acIn, int nInBeginIndex, int nInEndIndex)
		{
			return ((nInEndIndex - nInBeginIndex) * 2);
		}
	}
}
