/*
 * Keeps settings as per-user registry values, one subkey per section; both methods rebuild the key
 * path on each call and dispose the key at once.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NEO_Converter
{
	/// <summary>
	/// 設定を現在のユーザーのレジストリ（Software\会社名\製品名\セクション）に保存します。
	/// </summary>
	public class RegistryTool
	{
		private static string KeyName( string section )
		{
			return "Software\\" + Application.CompanyName + "\\" + Application.ProductName + "\\" + section;
		}

		// キーまたは値がない場合は defaultValue を返します。
		public static object GetProfileObject( string section, string entry, object defaultValue )
		{
			using( RegistryKey key = Registry.CurrentUser.OpenSubKey( KeyName( section ) ) )
			{
				return ( key == null ) ? defaultValue : key.GetValue( entry, defaultValue );
			}
		}

		public static void WriteProfileObject( string section, string entry, object value )
		{
			// CreateSubKey opens the key, creating it and any missing parents, so the first write
			// to a new section still succeeds.
			using( RegistryKey key = Registry.CurrentUser.CreateSubKey( KeyName( section ) ) )
			{
				key.SetValue( entry, value );
			}
		}
	}
}
