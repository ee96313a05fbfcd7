/*
 * Holds two static hashtables shared across the assembly, both null until assigned.
 */
using System.Collections;
using System.Windows.Forms;

internal class SharedTables
{
	internal static Hashtable PrimaryTable;
	internal static Hashtable SecondaryTable;
}
