/*
 * Picks the char-to-byte converter for a target code page. Three pages get dedicated classes.
 * Other pages use a table-based shortcut when its table loads, and otherwise a general native
 * converter. The shortcut cache is static, indexed directly by code page, and shared by all
 * callers.
 */
using System.Runtime.InteropServices;

namespace SAP.I18N.Rscp4n
{
    public class ConvertCToXFactory
    {
        static ShortcutBase[] ms_aShortcuts = new ShortcutBase[10000];

        /// <summary>
        /// Returns the cached shortcut. On first use it opens a probe ConvertCToX to ask for the
        /// shortcut type. Only the single-byte and double-byte types are cached, so other pages are
        /// probed again on every call, and -1 gives null. sCp must be below 10000 to index the
        /// array.
        /// </summary>
        static ShortcutBase getShortcut(int sCp)
        {
            ShortcutBase res = null;
            if (sCp != -1)
            {
                if (ms_aShortcuts[sCp] != null)
                {
                    res = ms_aShortcuts[sCp];
                }
                else
                {
                    int type = (int)(new ConvertCToX(sCp, true)).GetShortcutType();
                    if (type == (int)ShortcutBase.ShortcutType.sctfromSBCs)
                    {
                        ms_aShortcuts[sCp] = new ShortcutUc2Sb(sCp);
                        res = ms_aShortcuts[sCp];
                    }
                    else if (type == (int)ShortcutBase.ShortcutType.sctfromDBCs)
                    {
                        ms_aShortcuts[sCp] = new ShortcutUc2Db(sCp);
                        res = ms_aShortcuts[sCp];
                    }
                }
            }
            return res;
        }

        internal static ConvertCToX createConvertCToX(int toCp,
            [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr,
            [MarshalAs(UnmanagedType.U1)] bool bFailOnErr)
        {
            if (toCp == 4102)
            {
                return new ConvertUc2BE(bIgnoreErr);
            }
            else if (toCp == 4103)     //shortcurts
            {
                return new ConvertUc2LE(bIgnoreErr);
            }
            else if (toCp == 4110)
            {
                return new ConvertUc2Utf8(bIgnoreErr);
            }
            ShortcutBase tab = getShortcut(toCp);
            if (tab != null)
            {
                // A table load is tried at most once per shortcut; after a failed try, every call
                // falls through to the general converter.
                if (tab.isTabLoaded())
                {
                    return (ConvertCToX)tab.createConverter(bIgnoreErr);
                }
                else if (!tab.isTabLoadTried())
                {
                    if (tab.loadTab())
                    {
                        return (ConvertCToX)tab.createConverter(bIgnoreErr);
                    }
                }
            }
            // bFailOnErr is passed on here. The two-argument overload therefore yields a converter
            // that may lack a native object, while the 1101 overload below throws instead.
            return new ConvertCToX(toCp, bIgnoreErr, bFailOnErr);
        }
        internal static ConvertCToX createConvertCToX(int sOutCp,
            [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
        {
            return createConvertCToX(sOutCp, bIgnoreErr, false);
        }
        internal static ConvertCToX createConvertCToAscii(
            [MarshalAs(UnmanagedType.U1)] bool bIgnoreErr)
        {
            return createConvertCToX(1101, bIgnoreErr, true);
        }
    }
}
