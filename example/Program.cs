using System;
using SAP.I18N.Rscp4n;

// Encodes a text into a code page, prints the bytes in hex and decodes them back:
// dotnet run --project example -- 4110 "Grüße"
if (args.Length != 2 || !int.TryParse(args[0], out int codepage))
{
    Console.Error.WriteLine("usage: example <codepage> <text>");
    return 2;
}
try
{
    SAPEncoding encoding = SAPEncoding.GetEncoding(codepage, false);
    byte[] bytes = encoding.GetBytes(args[1]);
    Console.WriteLine(Convert.ToHexString(bytes));
    Console.WriteLine(encoding.GetString(bytes));
    return 0;
}
catch (ConvertCCCException e)
{
    Console.Error.WriteLine(e.GetText());
    return 1;
}
