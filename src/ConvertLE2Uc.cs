/*
 * Decodes little-endian two-byte units into chars, with the second byte of each pair in the high 8
 * bits. ConvertArr writes whole pairs into the given char range and throws on an odd trailing byte
 * or a short output; outLength gives the char count a buffer needs.
 */
using System;

namespace SAP.I18N.Rscp4n
{
    public class ConvertLE2Uc : ConvertXToC
    {
        internal ConvertLE2Uc(bool bIgnoreErr) : base(4103, bIgnoreErr){}

        protected override bool isShortcut()
        {
            return true;
        }

        internal override int outLength(byte[] abIn, int nInBeginIndex, int
            nInEndIndex)
        {
            // Integer division leaves out an odd trailing byte, so 5 input bytes give 2 chars.
            return ((nInEndIndex - nInBeginIndex) / 2);
        }

        internal override int ConvertArr(byte[] abIn, int nInBeginIndex, int
            nInEndIndex, char[] acOut, int nOutBeginIndex, int nOutEndIndex)
        {
            int nCopy;
            int nLeft;
            int nFrom;
            int nTo;
            int nLen = nInEndIndex - nInBeginIndex;
            int nInEven = nLen / 2 * 2;
            // Char room is doubled to bytes and the smaller of the two byte counts is converted:
            // 10 input bytes into 3 free chars copies 6 bytes.
            int nOutEven = (nOutEndIndex - nOutBeginIndex) * 2;
            nCopy = (nInEven > nOutEven ? nOutEven : nInEven);
            if (0 < nCopy)
            {
                nTo = nOutBeginIndex;
                for (nFrom = nInBeginIndex, nLeft = nCopy; nLeft > 0;
                    nLeft -= 2, nFrom++, nTo++)
                {
                    acOut[nTo] = (char)((abIn[nFrom + 1] << 8 ) | (
                        abIn[nFrom]));
                    // nFrom steps twice per char, so bytes 0x34 0x12 become char 0x1234.
                    nFrom++;
                }
            }
            // Odd length is reported first, before any short-output error; when errors are
            // ignored, the last byte is skipped and only whole pairs count.
            if (0 != nLen % 2 && false == m_bIgnoreErr)
            {
                throw ConvertCCCDataException.createErrorXToC(
                    "ConvertLE2Uc", System.Convert.ToString(getFromCp()),
                        System.Convert.ToString(getToCp()), 512, abIn, acOut, nInBeginIndex + nCopy);
            }
            else
            {
                // Input did not fit the output. This is raised even when errors are ignored, and
                // the first byte not done goes into the error.
                if (nInEven > nCopy)
                {
                    throw ConvertCCCDataException.createErrorXToC(
                        "ConvertLE2Uc", System.Convert.ToString(getFromCp()),
                            System.Convert.ToString(getToCp()), 32, abIn, acOut,
                            nInBeginIndex + nCopy);
                }
            }
            // The count of chars written, which is half the bytes copied.
            return nCopy / 2;
        }
    }
}
