/*
 * Decodes big-endian two-byte units into chars, with the first byte of each pair in the high 8
 * bits. outLength sizes the output for ConvertArr, which fills a caller-given char range and
 * throws on an odd trailing byte or a short output.
 */
using System;

namespace SAP.I18N.Rscp4n
{
    public class ConvertBE2Uc : ConvertXToC
    {
        internal ConvertBE2Uc(bool bIgnoreErr) : base(4102, bIgnoreErr){}

        protected override bool isShortcut()
        {
            return true;
        }

        internal override int outLength(byte[] abIn, int nInBeginIndex, int
            nInEndIndex)
        {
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
            // Output room is counted in bytes so it can be compared with the even input length: 7
            // input bytes and 3 free chars both give 6, so nCopy is 6.
            int nOutEven = (nOutEndIndex - nOutBeginIndex) * 2;
            nCopy = (nInEven > nOutEven ? nOutEven : nInEven);
            if (0 < nCopy)
            {
                nTo = nOutBeginIndex;
                for (nFrom = nInBeginIndex, nLeft = nCopy; nLeft > 0;
                    nLeft -= 2, nFrom++, nTo++)
                {
                    acOut[nTo] = (char)((abIn[nFrom] << 8 ) | (
                        abIn[nFrom + 1]));
                    // With the loop's own increment this moves nFrom two bytes per char, so bytes
                    // 0x12 0x34 become char 0x1234.
                    nFrom++;
                }
            }
            // The odd-length check comes first, so it wins even when the output is also too short;
            // with errors ignored, the odd byte is just dropped.
            if (0 != nLen % 2 && false == m_bIgnoreErr)
            {
                throw ConvertCCCDataException.createErrorXToC(
                    "ConvertBE2Uc", System.Convert.ToString(getFromCp()),
                        System.Convert.ToString(getToCp()), 512, abIn, acOut, nInBeginIndex + nCopy);
            }
            else
            {
                // Input did not fit the output. This is raised even when errors are ignored, and
                // the first byte not done goes into the error.
                if (nInEven > nCopy)
                {
                    throw ConvertCCCDataException.createErrorXToC(
                        "ConvertBE2Uc", System.Convert.ToString(getFromCp()),
                            System.Convert.ToString(getToCp()), 32, abIn, acOut,
                            nInBeginIndex + nCopy);
                }
            }
            return nCopy / 2;
        }
    }
}
