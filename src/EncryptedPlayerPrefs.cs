using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs whose entries a reader of the prefs file cannot read: the key is stored hashed and the value
/// encrypted, both with the strings in keys (set by the caller before use).
/// </summary>
public static class EncryptedPlayerPrefs
{
	public static string[] keys;

	public static void SetInt(string key, int value)
	{
		using (Aes aes = NewAes())
		{
			byte[] plain = Encoding.UTF8.GetBytes(value.ToString());
			PlayerPrefs.SetString(HashedKey(key), Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV)));
		}
	}

	/// <summary>
	/// The stored value, or defaultValue when there is none or it cannot be read back.
	/// </summary>
	public static int GetInt(string key, int defaultValue)
	{
		string stored = PlayerPrefs.GetString(HashedKey(key));
		if (stored == string.Empty)
		{
			return defaultValue;
		}
		try
		{
			using (Aes aes = NewAes())
			{
				return int.Parse(Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(stored), aes.IV)));
			}
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}

	private static string HashedKey(string key)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(keys[0] + key)));
	}

	private static Aes NewAes()
	{
		Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(keys[1] + keys[2] + keys[3]));
		aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(keys[4]));
		return aes;
	}
}
