/*
 * Selects the byte-to-char converter for a code page. Code pages 4102, 4103 and 4110 get their own
 * converter classes. Any other page is looked up in a static shortcut cache shared by every
 * caller. A page that has no usable shortcut falls back to a general ConvertXToC.
 */
namespace SAP.I18N.Rscp4n
{
	internal class ConvertXToCFactory
	{
		/// <summary>
		/// The array is indexed directly by code page, so any page passed in other than -1 must lie
		/// in 0..9999.
		/// </summary>
		private static ShortcutBase[] ms_aShortcuts = new ShortcutBase[10000];

		private static ShortcutBase getShortcut(int sCp)
		{
			ShortcutBase result = null;
			// -1 yields null, which sends createConvertXToC to the general converter.
			if (sCp != -1)
			{
				if (ms_aShortcuts[sCp] != null)
				{
					result = ms_aShortcuts[sCp];
				}
				else
				{
					// Only the SB2UC and DB2UC types get a cached object; for any other type nothing
					// is stored, so the probe converter is built again on every call for that code
					// page.
					rscpShortCutType_t shortcutType = new ConvertXToC(sCp, true).GetShortcutType();
					if (shortcutType == rscpShortCutType_t.RSCP_SB2UC)
					{
						ms_aShortcuts[sCp] = new ShortcutSb2Uc(sCp);
						result = ms_aShortcuts[sCp];
					}
					else if (shortcutType == rscpShortCutType_t.RSCP_DB2UC)
					{
						ms_aShortcuts[sCp] = new ShortcutDb2Uc(sCp);
						result = ms_aShortcuts[sCp];
					}
				}
			}
			return result;
		}

		internal static ConvertXToC createConvertXToC(int fromCp, bool bIgnoreErr, bool bFailOnErr)
		{
			if (fromCp == 4102)
			{
				return new ConvertBE2Uc(bIgnoreErr);
			}
			if (fromCp == 4103)
			{
				return new ConvertLE2Uc(bIgnoreErr);
			}
			if (fromCp == 4110)
			{
				return new ConvertUtf82Uc(bIgnoreErr);
			}
			ShortcutBase shortcut = ConvertXToCFactory.getShortcut(fromCp);
			if (shortcut != null)
			{
				// A shortcut whose table is already loaded is used at once.
				if (shortcut.isTabLoaded())
				{
					return (ConvertXToC)shortcut.createConverter(bIgnoreErr);
				}
				// A table load is attempted at most once per cached shortcut. If that load fails,
				// or was tried earlier, the general converter is built instead.
				if (!shortcut.isTabLoadTried() && shortcut.loadTab())
				{
					return (ConvertXToC)shortcut.createConverter(bIgnoreErr);
				}
			}
			return new ConvertXToC(fromCp, bIgnoreErr, bFailOnErr);
		}

		/// <summary>
		/// This overload passes bFailOnErr as false.
		/// </summary>
		internal static ConvertXToC createConvertXToC(int sInCp, bool bIgnoreErr)
		{
			return ConvertXToCFactory.createConvertXToC(sInCp, bIgnoreErr, false);
		}
	}
}
