/*
 * Writes each char as two bytes, low byte first, for the converter the factory picks for 4103,
 * without calling the native library. outLength gives exactly the size ConvertArr needs, so a
 * buffer sized by it never triggers the overflow error.
 */
using System;
using System.Runtime.InteropServices;

namespace SAP.I18N.Rscp4n
{
    public class ConvertUc2LE : ConvertCToX
    {
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool isShortcut() { return true; }

        internal ConvertUc2LE([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr) : base(4103, bIgnoreErr) { }

        /// <summary>
        /// Exactly two bytes per char, surrogates included, since ConvertArr copies every char
        /// unchecked.
        /// </summary>
        internal override int outLength(char[] acIn, int nInBeginIndex, int nInEndIndex)
        {
            return (nInEndIndex - nInBeginIndex) * 2;    //Unicode 2 UTF16/UCS2
        }

        internal override int ConvertArr(char[] acIn, int nInBeginIndex, int nInEndIndex,
            byte[] abOut, int nOutBeginIndex, int nOutEndIndex)
        {
            int nSrc;
            int nInLen = nInEndIndex - nInBeginIndex;
            int nRead;
            // Counts the chars that fit whole. With 5 chars and a 7-byte output range, size is 3,
            // so 3 chars become 6 bytes. The last byte stays untouched, and the error reports
            // index nInBeginIndex + 3.
            int size = (nOutEndIndex - nOutBeginIndex) / 2;
            int nInDone;
            if (nInLen > size)
            {
                nInDone = size;
            }
            else
            {
                nInDone = nInLen;
            }
            nSrc = 0;
            while (nSrc < nInDone)
            {
                // For 0x20AC, nLo is 0xAC and nHi is 0x20, written in the order AC 20.
                nRead = acIn[nSrc + nInBeginIndex];
                int nHi = (nRead >> 8) & 0xff;
                int nLo;
                nLo = nRead & 0xff;
                abOut[nOutBeginIndex] = (byte)(nLo & 0xff);
                abOut[nOutBeginIndex + 1] = (byte)(nHi);
                nSrc++;
                nOutBeginIndex += 2;
            }
            // Output too small: the chars that fit are already written, and error 32 reports the
            // first char not done.
            if (nInLen > nInDone)
            {
                String sAction = "ConvertUc2LE";
                String sInCp = Convert.ToString(getFromCp());
                String sOutCp = Convert.ToString(getToCp());
                throw ConvertCCCDataException.createErrorCToX(sAction, sInCp, sOutCp,     //throws
                                             32,
                                             acIn, abOut, nInBeginIndex + nInDone);
            }
            return nInDone * 2;
        }
    }
}
