/*
 * Decodes byte ranges into chars through one ConvertXToC, which the factory picks once in the
 * constructor. The array-returning overloads first ask the converter for the output length,
 * allocate exactly that many chars, and then convert into the new array. Dispose forwards to the
 * converter.
 */
using System;

namespace SAP.I18N.Rscp4n
{
	public class SAPDecoder : IDisposable
	{
		private ConvertXToC converter;

		private void DisposeConverter()
		{
			this.converter?.Dispose();
		}

		public SAPDecoder(int fromCP, bool ignoreErr)
		{
			this.converter = ConvertXToCFactory.createConvertXToC(fromCP, ignoreErr);
		}

		public char[] GetChars(byte[] bytes, int byteIndex, int byteCount)
		{
			int charCount = 0;
			// Empty input skips the length query, so the result is a zero-length array.
			if (bytes.Length > 0)
			{
				// The converter takes an end index rather than a count. For example, index 2 and
				// count 5 convert bytes 2 through 6.
				charCount = this.converter.outLength(bytes, byteIndex, byteIndex + byteCount);
			}
			char[] chars = new char[charCount];
			if (bytes != null && chars != null)
			{
				this.converter.ConvertArr(bytes, byteIndex, byteIndex + byteCount, chars, 0, chars.Length);
			}
			return chars;
		}

		public char[] GetChars(byte[] bytes)
		{
			int length = bytes.Length;
			int charCount = 0;
			if (length > 0)
			{
				charCount = this.converter.outLength(bytes, 0, length);
			}
			char[] chars = new char[charCount];
			if (bytes != null && chars != null)
			{
				this.converter.ConvertArr(bytes, 0, length, chars, 0, chars.Length);
			}
			return chars;
		}

		public int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
		{
			int result = 0;
			// Returns 0 without converting when either array is null; otherwise it returns the
			// value from ConvertArr.
			if (bytes != null && chars != null)
			{
				result = this.converter.ConvertArr(bytes, byteIndex, byteIndex + byteCount, chars, charIndex, chars.Length);
			}
			return result;
		}

		public int GetCharCount(byte[] bytes, int index, int count)
		{
			int result = 0;
			if (bytes.Length > 0)
			{
				result = this.converter.outLength(bytes, index, index + count);
			}
			return result;
		}

		/// <summary>
		/// Only an explicit Dispose releases the converter; no finalizer is declared here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.DisposeConverter();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
