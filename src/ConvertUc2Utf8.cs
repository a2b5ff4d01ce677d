/*
 * Encodes UTF-16 chars as UTF-8 bytes in managed code, for the converter the factory picks for
 * 4110. outLength walks the input with the same case split as ConvertArr and returns the byte
 * count ConvertArr writes for the whole input, so a buffer of that size never runs short. Each
 * unpaired surrogate becomes one '#' byte, kept when errors are ignored and reported as error 2048
 * otherwise. When output room runs out, conversion stops at a whole char.
 */
using System;
using System.Runtime.InteropServices;

namespace SAP.I18N.Rscp4n
{
    public class ConvertUc2Utf8 : ConvertCToX
    {
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool isShortcut() { return true; }

        internal ConvertUc2Utf8([MarshalAs(UnmanagedType.U1)] bool bIgnoreErr) : base(4110, bIgnoreErr) { }

        internal override int outLength(char[] acIn, int nInBeginIndex, int nInEndIndex)
        {
            int nSrc = nInBeginIndex;
            int nTarg = 0;
            // An empty or reversed range gives 0.
            if (nInBeginIndex < nInEndIndex)
            {
                int nSrcNext = nInBeginIndex + 1;
                while (true)
                {
                    // Sizes follow the UTF-8 ranges: below 0x80 one byte, below 0x800 two, a valid
                    // surrogate pair four, and any other BMP char three. Each unpaired surrogate
                    // counts one byte for its '#'.
                    int uRead = acIn[nSrc];

                    if (uRead < 0x80) //1byte data
                    {
                        nSrc++;
                        nSrcNext++;
                        nTarg++;
                    }
                    else if (uRead < 0x800)
                    {
                        nSrc++;
                        nSrcNext++;
                        nTarg += 2; //2byte data
                    }
                    else
                    {
                        if (0xd800 <= uRead && uRead <= 0xdfff)
                        {
                            if (0xdbff < uRead)
                            {       //Low surrogate
                                nSrc++;
                                nSrcNext++;
                                nTarg++;       //ILLEGAL_CHAR_FOUND
                            }
                            else
                            {
                                //High surrogate
                                if (nSrc == nInEndIndex - 1)
                                {
                                    // A high surrogate as the last char has no partner, so it
                                    // counts one byte and ends the walk.
                                    nTarg++;
                                    break;
                                }
                                char lowSurrogate = acIn[nSrcNext];
                                if (lowSurrogate >= 0xdc00 && lowSurrogate <= 0xdfff)
                                {
                                    nSrc += 2;
                                    nSrcNext += 2;
                                    nTarg += 4;
                                }
                                else
                                {
                                    nSrc++;
                                    nSrcNext++;
                                    nTarg++;
                                }
                            }
                        }
                        else
                        {
                            nSrc++;
                            nSrcNext++;
                            nTarg += 3;
                        }
                    }
                    if (nSrc >= nInEndIndex)
                    {
                        break;
                    }
                }
            }
            return nTarg;
        }

        internal override int ConvertArr(char[] acIn, int nInBeginIndex, int nInEndIndex,
            byte[] abOut, int nOutBeginIndex, int nOutEndIndex)
        {
            int nTarg;
            int nSrc = nInBeginIndex;
            nTarg = nOutBeginIndex;
            if (nInBeginIndex < nInEndIndex)
            {
                // nTargEnd2, nTargEnd3 and nTargEnd4 always equal nTarg plus 2, 3 and 4, since
                // every write moves all of them together. They are tested against nOutEndIndex
                // before each multi-byte sequence, so a char is never split across the end of the
                // output.
                int nTargEnd3 = nOutBeginIndex + 3;
                int nSrcNext = nInBeginIndex + 1;
                int nTargEnd4 = nOutBeginIndex + 4;
                int nTargEnd2 = nOutBeginIndex + 2;
                while (true)
                {
                    // This single check covers the one byte needed by an ASCII char and by every
                    // '#', before the char is read.
                    if (nTarg >= nOutEndIndex)
                        break;
                    bool bIllegal = false;
                    char uRead = (acIn[nSrc]);
                    int wRead = uRead;
                    if (wRead < 0x80)
                    {       //0x00000000..0x0000007F
                        abOut[nTarg++] = (byte)(uRead);
                        nTargEnd2++;
                        nTargEnd3++;
                        nTargEnd4++;
                        nSrc++;
                        nSrcNext++;
                    }
                    else if (wRead < 0x800)
                    {     //0x00000080..0x000007FF:
                        if (nTargEnd2 > nOutEndIndex)
                        {
                            break;
                        }
                        // Two-byte form: for 0xE9, 0xE9 >> 6 is 3, giving 0xC3, and 0xE9 & 63 is
                        // 0x29, giving 0xA9.
                        abOut[nTarg] = (byte)(uRead >> 6 | 192);

                        nTarg++;
                        nTargEnd2++;
                        nTargEnd3++;
                        nTargEnd4++;
                        abOut[nTarg] = (byte)((acIn[nSrc] & 63) | 128);

                        nTarg++;
                        nTargEnd2++;
                        nTargEnd3++;
                        nTargEnd4++;
                        nSrc++;
                        nSrcNext++;
                    }
                    else if (wRead >= 0xd800 && wRead <= 0xdfff)
                    {
                        // A low surrogate with no high surrogate before it is written as '#'
                        // (0x23).
                        if (wRead > 0xdbff)
                        {
                            abOut[nTarg++] = 0x23;
                            nTargEnd2++;
                            nTargEnd3++;
                            nTargEnd4++;
                            nSrc++;
                            nSrcNext++;
                            bIllegal = true;
                        }
                        else if (nSrc == nInEndIndex - 1)
                        {
                            // A high surrogate in the last position has no partner, so it becomes
                            // '#'.
                            abOut[nTarg++] = 0x23;
                            nTargEnd2++;
                            nTargEnd3++;
                            nTargEnd4++;
                            nSrc++;
                            nSrcNext++;
                            bIllegal = true;
                        }
                        else
                        {
                            char ch2 = acIn[nSrcNext];
                            if (ch2 >= 0xdc00 && ch2 <= 0xdfff)
                            {
                                if (nTargEnd4 > nOutEndIndex)
                                {
                                    break;
                                }
                                else
                                {
                                    // Joins the pair into one code point. For D83D DE00, (0x3D <<
                                    // 10 | 0x200) + 0x10000 is 0x1F600, which is written as F0 9F
                                    // 98 80.
                                    wRead = ((wRead & 1023) << 10 | ch2 & 1023) + 65536;
                                    abOut[nTarg] = (byte)(wRead >> 18 | 240);

                                    nTarg++;
                                    nTargEnd2++;
                                    nTargEnd3++;
                                    nTargEnd4++;

                                    abOut[nTarg] = (byte)(wRead >> 12 & 63 | 128);
                                    nTarg++;
                                    nTargEnd2++;
                                    nTargEnd3++;
                                    nTargEnd4++;

                                    abOut[nTarg] = (byte)(wRead >> 6 & 63 | 128);
                                    nTarg++;
                                    nTargEnd2++;
                                    nTargEnd3++;
                                    nTargEnd4++;

                                    abOut[nTarg] = (byte)(wRead & 63 | 128);
                                    nTarg++;
                                    nTargEnd2++;
                                    nTargEnd3++;
                                    nTargEnd4++;
                                    nSrc += 2;
                                    nSrcNext += 2;
                                }
                            }
                            else
                            {
                                // A high surrogate followed by a char that is not a low surrogate
                                // becomes '#' alone; that next char is handled on the next pass.
                                abOut[nTarg] = 0x23;
                                nTarg++;
                                nTargEnd2++;
                                nTargEnd3++;
                                nTargEnd4++;
                                nSrc++;
                                nSrcNext++;
                                bIllegal = true;
                            }
                        }
                    }
                    else
                    {
                        // Other BMP chars take three bytes; for 0x20AC the bytes are E2 82 AC.
                        if (nTargEnd3 > nOutEndIndex)
                        {
                            break;
                        }
                        else
                        {
                            abOut[nTarg] = (byte)(uRead >> 12 | 224);

                            nTarg = nTarg + 1;
                            nTargEnd2 = nTargEnd2 + 1;
                            nTargEnd3 = nTargEnd3 + 1;
                            nTargEnd4 = nTargEnd4 + 1;

                            abOut[nTarg] = (byte)(acIn[nSrc] >> 6 & 63 | 128);
                            nTarg = nTarg + 1;
                            nTargEnd2 = nTargEnd2 + 1;
                            nTargEnd3 = nTargEnd3 + 1;
                            nTargEnd4 = nTargEnd4 + 1;

                            abOut[nTarg] = (byte)((acIn[nSrc] & 63) | 128);
                            nTarg = nTarg + 1;
                            nTargEnd2 = nTargEnd2 + 1;
                            nTargEnd3 = nTargEnd3 + 1;
                            nTargEnd4 = nTargEnd4 + 1;
                            nSrc = nSrc + 1;
                            nSrcNext = nSrcNext + 1;
                        }
                    }
                    // The '#' is already written, so with m_bIgnoreErr it stays as the substitute;
                    // otherwise error 2048 is thrown at the bad char, one before nSrc.
                    if (!m_bIgnoreErr && bIllegal)
                    {
                        String sAction = "ConvertUc2Utf8";
                        String sInCp = Convert.ToString(getFromCp());
                        String sOutCp = Convert.ToString(getToCp());
                        throw ConvertCCCDataException.createErrorCToX(sAction, sInCp, sOutCp,     //throws
                                                     2048,
                                                     acIn, abOut, nSrc - 1);
                    }
                    if (nSrc >= nInEndIndex)
                        break;
                } //while (true)
                // Leaving the loop with input left means it stopped for lack of room. Error 32
                // reports the first char not written, and the bytes already written stay in abOut.
                if (nSrc < nInEndIndex)
                {
                    String sAction = "ConvertUc2Utf8";
                    String sInCp = Convert.ToString(getFromCp());
                    String sOutCp = Convert.ToString(getToCp());
                    throw ConvertCCCDataException.createErrorCToX(sAction, sInCp, sOutCp,     //throws
                                                 32,
                                                 acIn, abOut, nSrc);
                }
            } //if
            // Returns the number of bytes written, which is 0 for an empty range.
            return nTarg - nOutBeginIndex;
        }
    }
}
