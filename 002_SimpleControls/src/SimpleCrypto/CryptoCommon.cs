/*
 * Converts between byte arrays and uppercase hexadecimal text, two characters per byte, and turns
 * strings into ASCII bytes; HexStringToByteArray relies on HexToByte to parse each two-character
 * pair.
 */
using System;
using System.Globalization;
using System.Text ;

namespace SimpleControls.SimpleCrypto
{
	/// <summary>
	/// Summary description for CryptoCommon.
	/// </summary>
	public class CryptoCommon
	{
		#region ' ByteArrayToHexString '
		public static string ByteArrayToHexString(byte[] bytes)
		{  
			// Null and empty arrays both yield an empty string, whereas the reverse conversion
			// returns null for empty input.
			if (bytes == null || bytes.Length == 0)    
				return "";    
			StringBuilder sb = new StringBuilder( 3 * bytes.Length);    
			for (int i = 0; i < bytes.Length; i++)   
				sb.AppendFormat("{0:X2}", bytes[i]);    
			return sb.ToString();  
		}	
		#endregion	
		#region ' HexStringToByteArray '
		public static byte[] HexStringToByteArray(string hexString)
		{    
			if (hexString == null || hexString == String.Empty) 
				return null;    
			// Each byte takes two characters, so an odd trailing character is ignored; for "0A1"
			// the result is the single byte 0x0A.
			byte[] bytes = new byte[hexString.Length / 2];    
			string s;
			for (int x = 0, i = 0; i < bytes.Length; i++, x += 2)
			{
				s = new string(new char[]{hexString[x], hexString[x + 1]});
				bytes[i] = HexToByte(s);
			}
			return bytes; 
		}
		#endregion

		public static byte[] StringToByteArray(string s)
		{
			System.Text.ASCIIEncoding enc = new ASCIIEncoding() ;
			return enc.GetBytes(s)  ;
		}

		#region ' HexToByte '
		private static byte HexToByte(string hex)
		{
			if (hex.Length > 2 || hex.Length <= 0)   
				throw new ArgumentException("Hex must be 1 or 2 characters in length"); 
			// Characters other than hex digits make byte.Parse throw a FormatException.
			byte newByte = byte.Parse(hex, NumberStyles.HexNumber); 
			return newByte; 
		}
		#endregion
	}
}
