using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashes are returned as lowercase hex, two characters per byte: 64 characters for SHA256 and 32
/// for MD5.
/// </summary>
public static class HashUtils
{
    /// <summary>
    /// The string is hashed as its UTF-8 bytes.
    /// </summary>
    public static string GetSha256Hash(string source)
    {
        string hash;
        using (SHA256 sha256Hash = SHA256.Create())
        {
            hash = GetSHA256Hash(sha256Hash, source);
            DgLog.Log("<color=brown>[Hash Util]</color> The SHA256 hash of " + source + " is: " + hash + ".");
        }

        return hash;
    }

    /// <summary>
    /// The comparison ignores case, so an uppercase hex digest of the same input still matches.
    /// </summary>
    public static bool VerifySha256Hash(string input, string hash)
    {
        bool res = false;

        using (SHA256 sha256Hash = SHA256.Create())
        {
            // Hash the input.
            string hashOfInput = GetSHA256Hash(sha256Hash, input);

            // Create a StringComparer an compare the hashes.

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (comparer.Compare(hashOfInput, hash) == 0)
            {
                res = true;
            }
            else
            {
                res = false;
            }

            DgLog.Log("<color=brown>[Hash Util]</color> String " + input + " hash is " + res);
        }
        return res;
    }

    /// <summary>
    /// Hashes the raw bytes and compares the result with the hex string, ignoring case.
    /// </summary>
    public static bool VerifyMd5Hash(byte[] input, string hash) {
		bool res = false;

		using(MD5 md5Hash = MD5.Create()) {
			// Hash the input.
			string hashOfInput = GetMd5Hash(input);

			// Create a StringComparer an compare the hashes.

			StringComparer comparer = StringComparer.OrdinalIgnoreCase;

			if(comparer.Compare(hashOfInput, hash) == 0) {
				res = true;
			} else {
				res = false;
			}

			DgLog.Log("<color=brown>[Hash Util]</color> String " + hashOfInput + " hash is " + hash + " res: "+res);
		}
		return res;
	}

	//For sha256
	static string GetSHA256Hash(SHA256 sha256Hash, string input)
    {
        // Convert the input string to a byte array and compute the hash.
        byte[] data = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" always gives two lowercase digits, so 0x0A becomes "0a" and every hash keeps a
            // fixed length.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

	//For md5
	public static string GetMd5Hash(byte[] input) {
		string md5Hash;

		using(MD5 md5hash = MD5.Create()) {
			md5Hash = GetMd5Hash(md5hash, input);
		}

		return md5Hash;
	}

	/// <summary>
	/// Hashing method for md5 hash.
	/// </summary>
	/// <returns>The md5 hash.</returns>
	/// <param name="md5Hash">MD5.Create()</param>
	/// <param name="input">Byte array input</param>
	static string GetMd5Hash(MD5 md5Hash, byte[] input) {
		byte[] data = md5Hash.ComputeHash(input);

		StringBuilder sBuilder = new StringBuilder();

		for(int i = 0; i < data.Length; i++) {
			sBuilder.Append(data[i].ToString("x2"));
		}

		return sBuilder.ToString();
	}
}
