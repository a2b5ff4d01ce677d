/*
 * Decodes UTF-8 bytes into UTF-16 chars. ConvertArr writes into a caller's char range and returns
 * how many chars it wrote. outLength walks the same branches but only counts, so a caller can size
 * the output first. A malformed or cut-off sequence yields one '#', and the conversion throws
 * unless m_bIgnoreErr is set. Code points above 65535 become surrogate pairs, and those above
 * 1114111 become a single '#'.
 */
using System;
using System.Runtime.InteropServices;
namespace SAP.I18N.Rscp4n{
public class ConvertUtf82Uc : ConvertXToC{
[return: MarshalAs(UnmanagedType.U1)]
protected override bool isShortcut(){
return true;
}//End of the method isShortcut
 internal ConvertUtf82Uc([MarshalAs(UnmanagedType.U1)]bool bIgnoreErr):base(4110,bIgnoreErr){
}
internal override int ConvertArr(byte[] abIn,int nInBeginIndex,int nInEndIndex,char[] acOut,int nOutBeginIndex,int nOutEndIndex){
int nCInIndex = nInBeginIndex;
int nCOutIndex = nOutBeginIndex;
if(nInBeginIndex<nInEndIndex)
{
// Kept two ahead of nCOutIndex in lockstep, so comparing it with nOutEndIndex tells whether a
// surrogate pair still fits.
int nCOutPairEndIndex = nOutBeginIndex+2;
do{
// A full output ends the loop, and the check after the loop throws error 32 if input is left over.
if(nCOutIndex>=nOutEndIndex)
break;
byte byIn = abIn[nCInIndex];
if(byIn<128){
acOut[nCOutIndex] = (char)byIn;
nCOutIndex += 1;
nCOutPairEndIndex += 1;
nCInIndex += 1;
continue;
}
// The high nibble selects the sequence length: 192 and 208 start two bytes, 224 starts three, and
// 240 with bit 3 clear starts four; lone continuation bytes (128–191) fall through to '#'.
int nLead = byIn&240;
switch(nLead){
case 192:
case 208:
{
int nNextInIndex = nCInIndex+2;
// A truncated tail moves the index to the last byte, so the '#' step after the switch consumes the
// rest of the input.
if(nNextInIndex>nInEndIndex){
nCInIndex = nInEndIndex-1;
break;
}
byte byNext2 = abIn[nCInIndex+1];
// A bad continuation byte consumes only the lead, so that byte is looked at again on the next
// pass.
if((byNext2&192)!=128)
break;
// Example: bytes 195,169 give (12480&1984)=192 and 169&63=41, so the char is 233.
acOut[nCOutIndex] = (char)(((byIn<<6)&1984)|(byNext2&63));
nCOutIndex += 1;
nCOutPairEndIndex += 1;
nCInIndex = nNextInIndex;
continue;
}
case 224:
{
int nNextInIndex = nCInIndex+3;
if(nNextInIndex>nInEndIndex){
nCInIndex = nInEndIndex-1;
break;
}
byte byNext2 = abIn[nCInIndex+1];
if((byNext2&192)!=128)
break;
byte byNext3 = abIn[nCInIndex+2];
if((byNext3&192)!=128)
break;
acOut[nCOutIndex] = (char)(((byNext2<<6)&4032)|((byIn<<12)&61440)|(byNext3&63));
nCOutIndex += 1;
nCOutPairEndIndex += 1;
nCInIndex = nNextInIndex;
continue;
}
default:
if(nLead==240&&(byIn&8)==0)
{
int nNextInIndex = nCInIndex+4;
if(nNextInIndex>nInEndIndex)
nCInIndex = nInEndIndex-1;
else
{
byte byNext2 = abIn[nCInIndex+1];
if((byNext2&192)==128){
byte byNext3 = abIn[nCInIndex+2];
if((byNext3&192)==128){
byte byNext4 = abIn[nCInIndex+3];
if((byNext4&192)==128){
int nCp = ((((byIn&7)<<6|(byNext2&63))<<6|(byNext3&63))<<6)|(byNext4&63);
nCInIndex = nNextInIndex;
if(nCp<65536){
acOut[nCOutIndex] = (char)nCp;
nCOutIndex += 1;
nCOutPairEndIndex += 1;
continue;
}//End of the if
if(nCp<1114112){
// Before throwing, the index is moved back to the lead byte, so the error points at the sequence
// that did not fit.
if(nCOutPairEndIndex>nOutEndIndex)
{
nCInIndex -= 4;
string strAction = "ConvertUtf82Uc";
string strFrom = Convert.ToString(getFromCp());
string strTo = Convert.ToString(getToCp());
throw ConvertCCCDataException.createErrorXToC(strAction,strFrom,strTo,32,abIn,acOut,nCInIndex);
}
// Example: 128512-65536=62976, which gives high 61|55296=55357 and low 512|56320=56832.
nCp -= 65536;
acOut[nCOutIndex] = (char)(((nCp>>10)&1023)|55296);
nCOutIndex += 1;
nCOutPairEndIndex += 1;
acOut[nCOutIndex] = (char)((nCp&1023)|56320);
nCOutIndex += 1;
nCOutPairEndIndex += 1;
continue;
}//End of the if
// Three lead bits allow values up to 2097151, so this branch catches code points beyond the
// Unicode range.
acOut[nCOutIndex] = '#';
nCOutIndex += 1;
nCOutPairEndIndex += 1;
if(!m_bIgnoreErr){
string strAction = "ConvertUtf82Uc";
string strFrom = Convert.ToString(getFromCp());
string strTo = Convert.ToString(getToCp());
throw ConvertCCCDataException.createErrorXToC(strAction,strFrom,strTo,2048,abIn,acOut,nCInIndex);
}//End of the if
continue;
}//End of the if
}//End of the if
}//End of the if
}
}
break;
}
// Reached through every break above; it stands in for one input byte.
acOut[nCOutIndex] = '#';
nCOutIndex += 1;
nCOutPairEndIndex += 1;
nCInIndex += 1;
if(!m_bIgnoreErr){
string strAction = "ConvertUtf82Uc";
string strFrom = Convert.ToString(getFromCp());
string strTo = Convert.ToString(getToCp());
throw ConvertCCCDataException.createErrorXToC(strAction,strFrom,strTo,2048,abIn,acOut,nCInIndex);
}//End of the if
}while(nCInIndex<nInEndIndex);
if(nCInIndex<nInEndIndex)
{
string strAction = "ConvertUtf82Uc";
string strFrom = Convert.ToString(getFromCp());
string strTo = Convert.ToString(getToCp());
throw ConvertCCCDataException.createErrorXToC(strAction,strFrom,strTo,32,abIn,acOut,nCInIndex);
}//End of the if
}//End of the if
return nCOutIndex-nOutBeginIndex;
}//End of the method ConvertArr
/// <summary>
/// Never checks output space and never throws, so an invalid byte counts as the one '#' that
/// ConvertArr would write.
/// </summary>
internal override int outLength(byte[] abIn,int nInBeginIndex,int nInEndIndex){
int nCInIndex = nInBeginIndex;
int nCOutLength = 0;
if(nInBeginIndex<nInEndIndex)
{
do{
byte byIn = abIn[nCInIndex];
if(byIn<128){
nCInIndex += 1;
nCOutLength += 1;
continue;
}
int nLead = byIn&240;
switch(nLead){
case 192:
case 208:
{
int nNextInIndex = nCInIndex+2;
if(nNextInIndex>nInEndIndex){
nCInIndex = nInEndIndex-1;
break;
}
if((abIn[nCInIndex+1]&192)!=128)
break;
nCInIndex = nNextInIndex;
nCOutLength += 1;
continue;
}
case 224:
{
int nNextInIndex = nCInIndex+3;
if(nNextInIndex>nInEndIndex){
nCInIndex = nInEndIndex-1;
break;
}
if((abIn[nCInIndex+1]&192)!=128||(abIn[nCInIndex+2]&192)!=128)
break;
nCInIndex = nNextInIndex;
nCOutLength += 1;
continue;
}
default:
if(nLead==240&&(byIn&8)==0)
{
int nNextInIndex = nCInIndex+4;
if(nNextInIndex>nInEndIndex)
nCInIndex = nInEndIndex-1;
else
{
byte byNext2 = abIn[nCInIndex+1];
if((byNext2&192)==128){
byte byNext3 = abIn[nCInIndex+2];
if((byNext3&192)==128){
byte byNext4 = abIn[nCInIndex+3];
if((byNext4&192)==128){
int nCp = ((((byIn&7)<<6|(byNext2&63))<<6|(byNext3&63))<<6)|(byNext4&63);
nCInIndex = nNextInIndex;
if(nCp<65536){
nCOutLength += 1;
continue;
}//End of the if
if(nCp<1114112){
nCOutLength += 2;
continue;
}//End of the if
// Above U+10FFFF the four bytes give one '#', as in ConvertArr.
nCOutLength += 1;
continue;
}//End of the if
}//End of the if
}//End of the if
}
}
break;
}
// Mirrors the '#' step in ConvertArr: one byte consumed, one char counted.
nCInIndex += 1;
nCOutLength += 1;
}while(nCInIndex<nInEndIndex);
}//End of the if
return nCOutLength;
}//End of the method outLength
}//End of the class ConvertUtf82Uc
}
