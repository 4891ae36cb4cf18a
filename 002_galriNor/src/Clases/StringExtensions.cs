/*
 * Extension helpers for strings, arrays, settings and SQL connections. The settings helpers move
 * values between Settings.Default and QuickSettings: LoadValue reads a value and converts it to
 * the property's type, KeepValue writes one back, and Clean clears every dirty flag afterwards.
 * The hash helpers turn text into an HMAC-SHA512 hex string, and the rest trim, compare, escape
 * and format text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using galriNor.Properties;
using AgentSyncWebExistencia.Clases;

namespace galriNor.Clases
{
	public static class StringExtensions
	{

		/// <summary>
		/// Returns the last length characters. A negative length counts as zero, and a string no
		/// longer than length comes back whole, so "abcdef".Right(2) gives "ef" and Right(9) gives
		/// "abcdef".
		/// </summary>
		public static string Right(this string s, int length)
		{
			length = Math.Max(length, 0);
			if (s.Length > length) {
				return s.Substring(s.Length - length, length);
			}
			return s;
		}

		/// <summary>
		/// Clamps length the same way as Right but keeps the start, so "abcdef".Left(2) gives "ab".
		/// </summary>
		public static string Left(this string s, int length)
		{
			length = Math.Max(length, 0);
			if (s.Length > length) {
				return s.Substring(0, length);
			}
			return s;
		}

		/// <summary>
		/// Null, the empty string and "undefined" in any case all count as undefined; the hash
		/// helpers return that same word when they fail.
		/// </summary>
		public static bool isUndefined(this string Text)
		{
			if (Text != null) {
				return Text.Equals(string.Empty) || Text.Equals("undefined", StringComparison.OrdinalIgnoreCase);
			}
			return true;
		}

		public static void LoadValue(this SettingsProperty Property, string Section, string Key)
		{
			try {
				object getValue = QuickSettings.Get(Section, Key, Property);
				// Stored booleans may come as "1" or "0", which Convert.ChangeType cannot turn
				// into bool, so they are rewritten to "True" and "False" first.
				if (Property.PropertyType == Type.GetType("System.Boolean")) {
					if (getValue.ToString().Equals("1")) {
						getValue = "True";
					} else if (getValue.ToString().Equals("0")) {
						getValue = "False";
					}
				}

				Settings.Default.PropertyValues[Property.Name].PropertyValue = Convert.ChangeType(getValue, Property.PropertyType);
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
			}
		}

		public static void LoadValue(this SettingsProperty Property)
		{
			try {
				Settings.Default.PropertyValues[Property.Name].PropertyValue = Convert.ChangeType(QuickSettings.Get(Property), Property.PropertyType);
			} catch (Exception ex) {
				Console.WriteLine(ex.Message);
			}
		}

		public static void KeepValue(this SettingsPropertyValue Item)
		{
			QuickSettings.Set(Item);
		}

		public static void Clean(this Settings Settings)
		{
			foreach (SettingsPropertyValue SettingPropertyValue in Settings.PropertyValues) {
				SettingPropertyValue.IsDirty = false;
			}
		}

		/// <summary>
		/// Encodes the input as UTF-16 and returns its HMAC-SHA512 as hex via Functions.ByteToHex2.
		/// Any exception, such as one from a null input, gives "undefined".
		/// </summary>
		public static string SecureHash(this string Input)
		{
			try {
				Encoding encoding = Encoding.Unicode;
				byte[] InputInBytes = encoding.GetBytes(Input);
				byte[] KeyInBytes = encoding.GetBytes("SECURE_HASH_KEY_PLACEHOLDER");

				HMACSHA512 cryptographicTransformation = new HMACSHA512(KeyInBytes);
				byte[] cryptographicResult = cryptographicTransformation.ComputeHash(InputInBytes);

				return Functions.ByteToHex2(cryptographicResult);
			} catch (Exception) {
				return "undefined";
			}
		}

		/// <summary>
		/// Works like the other overload but is keyed with CustomKey, so equal inputs give equal
		/// hashes only under the same key.
		/// </summary>
		public static string SecureHash(this string Input, string CustomKey)
		{
			try {
				Encoding encoding = Encoding.Unicode;
				byte[] InputInBytes = encoding.GetBytes(Input);
				byte[] KeyInBytes = encoding.GetBytes(CustomKey);

				HMACSHA512 cryptographicTransformation = new HMACSHA512(KeyInBytes);
				byte[] cryptographicResult = cryptographicTransformation.ComputeHash(InputInBytes);

				return Functions.ByteToHex2(cryptographicResult);
			} catch (Exception) {
				return "undefined";
			}
		}

		/// <summary>
		/// Opens the connection only when it is closed and returns it for chaining. An open failure
		/// is only logged, so callers may get back a connection that is still closed.
		/// </summary>
		public static SqlConnection OpenGet(this SqlConnection Connection)
		{
			try {
				if (Connection.State == ConnectionState.Closed)
					Connection.Open();
			} catch (Exception Ex) {
				Console.WriteLine(Ex.Message);
			}

			return Connection;
		}

		/// <summary>
		/// Treats a null array the same as an empty one.
		/// </summary>
		public static bool IsNullOrEmpty(this Array Elements)
		{
			return Elements == null || Elements.Length <= 0;
		}

		public static string DebugTestMsg(this string Text)
		{
			MessageBox.Show(Text);
			return Text;
		}

		public static bool ContainsIgnoreCase(this string Text, string Value)
		{
			return Text.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		public static bool EqualsIgnoreCase(this string Text, string Value)
		{
			return Text.Equals(Value, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Doubles single quotes, as T-SQL string literals need, so it's becomes it''s.
		/// </summary>
		public static string FixTSQL(this string Text)
		{
			return Text.Replace("'", "''");
		}

		public static string FixXml(this string Text)
		{
			// Replace & first, so the & of each entity added later is not escaped again; "<" would
			// otherwise end as "&amp;lt;".
			return Text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		/// <summary>
		/// Formats through Visual Basic's Strings.Format, with pFormat as the format expression.
		/// </summary>
		public static string VBFormat(this string Text, string pFormat)
		{
			return Strings.Format(Text, pFormat);
		}

		public static bool IsNull(this object Value)
		{
			return Value == null;
		}
	}
}
