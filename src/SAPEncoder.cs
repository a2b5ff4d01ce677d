/*
 * Encodes chars into bytes through one ConvertCToX, which the factory builds in the constructor.
 * It mirrors the decoder's flow. The array-returning overloads size the output with outLength and
 * then delegate to the five-argument GetBytes. That overload is the only place that calls
 * ConvertArr, and the pointer overload also goes through it.
 */
using System;

namespace SAP.I18N.Rscp4n
{
	public class SAPEncoder : IDisposable
	{
		private ConvertCToX converter;

		private void DisposeConverter()
		{
			this.converter?.Dispose();
		}

		public SAPEncoder(int toCP, bool ignoreErr)
		{
			this.converter = ConvertCToXFactory.createConvertCToX(toCP, ignoreErr);
		}

		public byte[] GetBytes(char[] chars, int charIndex, int charCount)
		{
			int byteCount = 0;
			if (chars.Length > 0)
			{
				byteCount = this.converter.outLength(chars, charIndex, charIndex + charCount);
			}
			byte[] bytes = new byte[byteCount];
			// The return value is ignored because the array was already sized to the expected
			// length.
			this.GetBytes(chars, charIndex, charCount, bytes, 0);
			return bytes;
		}

		public byte[] GetBytes(char[] chars)
		{
			int length = chars.Length;
			int byteCount = 0;
			if (length > 0)
			{
				byteCount = this.converter.outLength(chars, 0, length);
			}
			byte[] bytes = new byte[byteCount];
			this.GetBytes(chars, 0, length, bytes, 0);
			return bytes;
		}

		public int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
		{
			int result = 0;
			// If either the source or the destination array is empty, nothing is converted and 0
			// is returned.
			if (chars.Length > 0)
			{
				int byteLimit = bytes.Length;
				if (byteLimit > 0)
				{
					// The end index is charIndex + charCount, and the limit is the whole length of
					// the destination array.
					result = this.converter.ConvertArr(chars, charIndex, charIndex + charCount, bytes, byteIndex, byteLimit);
				}
			}
			return result;
		}

		/// <summary>
		/// The pointer form, which the span overloads of Encoding reach: converts through the same
		/// converter into the byte buffer and returns the bytes written.
		/// </summary>
		public unsafe int GetBytes(char* chars, int charCount, byte* bytes, int byteCount)
		{
			// The chars are copied into a managed array and converted into a temporary buffer of
			// byteCount bytes. Only the bytes actually written are then copied to the pointer
			// destination.
			byte[] buffer = new byte[byteCount];
			int result = this.GetBytes(new ReadOnlySpan<char>(chars, charCount).ToArray(), 0, charCount, buffer, 0);
			new ReadOnlySpan<byte>(buffer, 0, result).CopyTo(new Span<byte>(bytes, byteCount));
			return result;
		}

		/// <summary>
		/// The byte count comes from the converter's length calculation, and no bytes are produced.
		/// </summary>
		public int GetByteCount(char[] chars, int index, int count)
		{
			int result = 0;
			if (chars.Length > 0)
			{
				result = this.converter.outLength(chars, index, index + count);
			}
			return result;
		}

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
