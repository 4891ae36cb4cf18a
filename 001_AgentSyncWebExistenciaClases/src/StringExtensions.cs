/*
 * Extension helpers for substring clipping, testing for empty or "undefined" text, HMAC-SHA512
 * hashing, opening a SqlConnection on demand and showing a debug message box. They also move
 * settings values through QuickSettings. The LoadValue overloads fetch a value, convert it to the
 * property's type and place it into Properties.Settings.Default. KeepValue writes one value back,
 * and Clean marks every value as unmodified.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Windows.Forms;
using Properties = galriNor.Properties;

namespace AgentSyncWebExistencia.Clases
{
    public static class StringExtensions
    {
        /// <summary>
        /// Negative lengths are treated as 0. For example, "abcdef".Right(2) gives "ef", and a
        /// length at or above the string length returns s itself; Left works the same way from the
        /// start.
        /// </summary>
        public static string Right(this string s, int length)
        {
            length = Math.Max(length, 0);
            return s.Length > length ? s.Substring(s.Length - length, length) : s;
        }

        public static string Left(this string s, int length)
        {
            length = Math.Max(length, 0);
            return s.Length > length ? s.Substring(0, length) : s;
        }

        public static Boolean isUndefined(this string Text)
        {
            // null, "" and "undefined" in any letter case all count as undefined. The SecureHash
            // overloads return "undefined" on failure, so their output can be tested with this.
            if(Text != null) return Text.Equals(string.Empty) || Text.Equals("undefined", StringComparison.OrdinalIgnoreCase); else return true;
        }

        public static void LoadValue(this SettingsProperty Property, string Section, string Key)
        {
            try
            {
                // Convert.ChangeType turns the stored text into the property type, for example
                // "42" into 42 for an Int32 setting. A failed read or conversion is only printed,
                // and the current value is left unchanged.
                Properties.Settings.Default.PropertyValues[Property.Name].PropertyValue =
                Convert.ChangeType(QuickSettings.Get(Section, Key, Property), Property.PropertyType);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public static void LoadValue(this SettingsProperty Property)
        {
            try
            {
                // Relies on the Section and Key attributes already recorded on the property by the
                // three-argument overload.
                Properties.Settings.Default.PropertyValues[Property.Name].PropertyValue =
                Convert.ChangeType(QuickSettings.Get(Property), Property.PropertyType);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public static void KeepValue(this SettingsPropertyValue Item)
        {
            QuickSettings.Set(Item);
        }

        public static void Clean(this Properties.Settings Settings)
        {
            foreach (SettingsPropertyValue setting in Settings.PropertyValues)
                setting.IsDirty = false;
        }

        public static string SecureHash(this string Input)
        {
            try
            {
                // Input and key are encoded as UTF-16 little-endian before hashing, so a digest
                // matches other code only if it uses the same encoding. A null input throws here
                // and yields "undefined".
                var encoding = new System.Text.UnicodeEncoding();
                byte[] StringBytes = encoding.GetBytes(Input);
                byte[] HashKeyBytes = encoding.GetBytes("HASH_KEY_PLACEHOLDER");
                var hmacsha512 = new System.Security.Cryptography.HMACSHA512(HashKeyBytes);
                byte[] HashedBytes = hmacsha512.ComputeHash(StringBytes);
                return Functions.ByteToHex2(HashedBytes);
            }
            catch(Exception)
            {
                return "undefined";
            }
        }

        public static string SecureHash(this string Input, string CustomKey)
        {
            try
            {
                var encoding = new System.Text.UnicodeEncoding();
                byte[] StringBytes = encoding.GetBytes(Input);
                byte[] HashKeyBytes = encoding.GetBytes(CustomKey);
                var hmacsha512 = new System.Security.Cryptography.HMACSHA512(HashKeyBytes);
                byte[] HashedBytes = hmacsha512.ComputeHash(StringBytes);
                return Functions.ByteToHex2(HashedBytes);
            }
            catch (Exception)
            {
                return "undefined";
            }
        }

        public static SqlConnection OpenGet(this SqlConnection Connection)
        {
            try
            {
                // Only a Closed connection is opened. If Open fails, the error is printed and the
                // same connection is returned, so callers must check State.
                if (Connection.State == System.Data.ConnectionState.Closed) Connection.Open();
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return Connection;
        }

        public static bool IsNullOrEmpty(this Array Elements)
        {
            // Length counts elements across all dimensions, so an array with any zero-length
            // dimension counts as empty.
            return Elements == null || Elements.Length <= 0;
        }

        public static string DebugTestMsg(this string Text)
        {
            // Blocks until the box is closed, then returns the text unchanged so the call can sit
            // inside an expression.
            MessageBox.Show(Text);
            return Text;
        }
    }
}
