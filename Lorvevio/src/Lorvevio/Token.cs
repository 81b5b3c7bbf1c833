/*
 * Builds a request signature. The fixed word, the timestamp and the nonce are sorted with the
 * default string comparer and concatenated. The result is HMAC-SHA1 hashed with a UTF-8 key and
 * returned as Base64. Sorting makes the output independent of argument order.
 */
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace Lorvevio
{
	public class Token
	{
		public static string Sign(string timestamp, string nonce)
		{
			List<string> arrList = new List<string>();
			arrList.Add("lorvevio");
			arrList.Add(timestamp);
			arrList.Add(nonce);
			arrList.Sort();

			StringBuilder sb = StringBuilderCache.Acquire(256);
			foreach (string val in arrList)
			{
				sb.Append(val);
			}
			string signature = StringBuilderCache.GetStringAndRelease(sb);

			//ComputeHash
			HMACSHA1 myHMACSHA1 = new HMACSHA1();
			myHMACSHA1.Key = Encoding.UTF8.GetBytes("YOUR_HMAC_KEY");
			byte[] data = Encoding.UTF8.GetBytes(signature);
			// HMAC-SHA1 produces 20 bytes, so the Base64 string is always 28 characters long.
			byte[] result = myHMACSHA1.ComputeHash(data);

			return System.Convert.ToBase64String(result);
		}
	}
}
