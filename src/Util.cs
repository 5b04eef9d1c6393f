/*
 * Small shared helpers: a lowercase hex MD5 of a string's UTF-8 bytes, pass-throughs to Unity's
 * log and error log, and a profile reader that copies a few known keys from JSON text into a
 * dictionary. Every method is static and none keeps state.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class Util
{
	public static string Md5Sum (string strToEncrypt)
	{
		byte[] hashBytes = MD5.HashData (Encoding.UTF8.GetBytes (strToEncrypt));
		StringBuilder hashString = new StringBuilder ();
		for (int i = 0; i < hashBytes.Length; i++) {
			// The x2 format gives two lowercase hex digits a byte, so MD5's 16 bytes make 32
			// characters.
			hashString.Append (hashBytes [i].ToString ("x2"));
		}
		return hashString.ToString ();
	}

	public static void Log (string message)
	{
		Debug.Log (message);
	}

	public static void LogError (string message)
	{
		Debug.LogError (message);
	}

	/// <summary>
	/// Reads id, name and, when the profile has one, email into a dictionary.
	/// </summary>
	public static Dictionary<string, object> DeserializeJSONProfile (string response)
	{
		Dictionary<string, object> profile = new Dictionary<string, object> ();
		JsonElement root = JsonDocument.Parse (response).RootElement;
		foreach (string key in new string[] { "id", "name", "email" }) {
			JsonElement value;
			// Missing keys are simply left out. String values come without quotes; numbers,
			// objects and arrays come as their JSON text. Text that is not JSON makes Parse throw.
			if (root.TryGetProperty (key, out value)) {
				profile [key] = value.ToString ();
			}
		}
		return profile;
	}
}
