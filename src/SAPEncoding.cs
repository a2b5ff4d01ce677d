/*
 * Adapts one code page to System.Text.Encoding by pairing one SAPEncoder with one SAPDecoder. Both
 * are built with the same code page and error flag in the private constructor, which is reachable
 * only through GetEncoding. The implemented overrides forward to that pair, and the string forms
 * copy the string to a char array first. The other overrides throw NotImplementedException,
 * including GetEncoder and GetDecoder. The static constructor sets error flag constants that are
 * powers of two, plus two code page strings.
 */
using System;
using System.Text;

namespace SAP.I18N.Rscp4n
{
	public class SAPEncoding : Encoding
	{
		/// <summary>
		/// This value is returned by getCodepage.
		/// </summary>
		private int codepage;

		private SAPEncoder encoder;

		private SAPDecoder decoder;

		/// <summary>
		/// "4103" is the code page that the factory maps to ConvertLE2Uc.
		/// </summary>
		protected static string CP_LE;

		/// <summary>
		/// "4102" is the code page that the factory maps to ConvertBE2Uc.
		/// </summary>
		protected static string CP_BE;

		/// <summary>
		/// These flags are distinct powers of two, so they combine with bitwise OR. For example,
		/// RSCP4N_INVAL | RSCP4N_NOCONV = 16 | 2048 = 2064.
		/// </summary>
		public static int RSCP4N_INTERN;

		public static int RSCP4N_IO;

		public static int RSCP4N_INVAL;

		public static int RSCP4N_TOOLONG;

		public static int RSCP4N_CALL;

		public static int RSCP4N_NOOBJ;

		public static int RSCP4N_BUSY;

		public static int RSCP4N_UNIQ;

		public static int RSCP4N_NOCONV;

		public static int RSCP4N_BADO;

		public static int RSCP4N_ODATA;

		public static int RSCP4N_ROLLBACK;

		/// <summary>
		/// The converters are created here, so any table loading happens when GetEncoding is
		/// called, not on first use.
		/// </summary>
		private SAPEncoding(int codepage, bool ignoreErr)
		{
			this.codepage = codepage;
			this.encoder = new SAPEncoder(codepage, ignoreErr);
			this.decoder = new SAPDecoder(codepage, ignoreErr);
		}

		public SAPEncoder GetSAPEncoder()
		{
			return this.encoder;
		}

		public SAPDecoder GetSAPDecoder()
		{
			return this.decoder;
		}

		/// <summary>
		/// Each call builds a new instance with its own encoder and decoder.
		/// </summary>
		public static SAPEncoding GetEncoding(int codepage, bool ignoreErr)
		{
			return new SAPEncoding(codepage, ignoreErr);
		}

		/// <summary>
		/// The span overloads in the base Encoding class reach this pointer form.
		/// </summary>
		public unsafe override int GetBytes(char* chars, int charCount, byte* bytes, int byteCount)
		{
			return this.encoder.GetBytes(chars, charCount, bytes, byteCount);
		}

		public override int GetBytes(string input, int charIndex, int charCount, byte[] bytes, int byteIndex)
		{
			// The entire string is copied, and charIndex and charCount are applied afterwards to
			// the array.
			char[] chars = input.ToCharArray();
			return this.encoder.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
		}

		public override byte[] GetBytes(char[] chars, int charIndex, int charCount)
		{
			return this.encoder.GetBytes(chars, charIndex, charCount);
		}

		public override byte[] GetBytes(string input)
		{
			char[] chars = input.ToCharArray();
			return this.encoder.GetBytes(chars);
		}

		public override byte[] GetBytes(char[] chars)
		{
			return this.encoder.GetBytes(chars);
		}

		public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
		{
			return this.encoder.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
		}

		public unsafe override int GetByteCount(char* chars, int count)
		{
			throw new NotImplementedException();
		}

		public override int GetByteCount(string s)
		{
			throw new NotImplementedException();
		}

		public override int GetByteCount(char[] chars)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The byte count comes from the encoder's length calculation without producing any output.
		/// </summary>
		public override int GetByteCount(char[] chars, int index, int count)
		{
			return this.encoder.GetByteCount(chars, index, count);
		}

		public unsafe override int GetChars(byte* bytes, int byteCount, char* chars, int charCount)
		{
			throw new NotImplementedException();
		}

		public override char[] GetChars(byte[] bytes, int byteIndex, int byteCount)
		{
			throw new NotImplementedException();
		}

		public override char[] GetChars(byte[] bytes)
		{
			// Empty input yields an empty array.
			return this.decoder.GetChars(bytes);
		}

		public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
		{
			return this.decoder.GetChars(bytes, byteIndex, byteCount, chars, charIndex);
		}

		public unsafe override int GetCharCount(byte* bytes, int count)
		{
			throw new NotImplementedException();
		}

		public override int GetCharCount(byte[] bytes)
		{
			throw new NotImplementedException();
		}

		public override int GetCharCount(byte[] bytes, int index, int count)
		{
			return this.decoder.GetCharCount(bytes, index, count);
		}

		/// <summary>
		/// This calls the decoder's range overload directly, and the decoder allocates exactly the
		/// counted number of chars.
		/// </summary>
		public override string GetString(byte[] bytes, int index, int count)
		{
			return new string(this.decoder.GetChars(bytes, index, count));
		}

		public override string GetString(byte[] bytes)
		{
			return new string(this.decoder.GetChars(bytes));
		}

		public int getCodepage()
		{
			return this.codepage;
		}

		public override Encoder GetEncoder()
		{
			throw new NotImplementedException();
		}

		public override Decoder GetDecoder()
		{
			throw new NotImplementedException();
		}

		public override int GetMaxByteCount(int charCount)
		{
			throw new NotImplementedException();
		}

		public override int GetMaxCharCount(int byteCount)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The static constructor runs once, before the first use of the type.
		/// </summary>
		static SAPEncoding()
		{
			SAPEncoding.RSCP4N_INTERN = 1;
			SAPEncoding.RSCP4N_IO = 8;
			SAPEncoding.RSCP4N_INVAL = 16;
			SAPEncoding.RSCP4N_TOOLONG = 32;
			SAPEncoding.RSCP4N_CALL = 64;
			SAPEncoding.RSCP4N_NOOBJ = 128;
			SAPEncoding.RSCP4N_BUSY = 256;
			SAPEncoding.RSCP4N_UNIQ = 512;
			SAPEncoding.RSCP4N_NOCONV = 2048;
			SAPEncoding.RSCP4N_BADO = 4096;
			SAPEncoding.RSCP4N_ODATA = 8192;
			SAPEncoding.RSCP4N_ROLLBACK = 16384;
			SAPEncoding.CP_LE = "4103";
			SAPEncoding.CP_BE = "4102";
		}
	}
}
