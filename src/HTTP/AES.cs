using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts and decrypts 'application/x-data' bodies with AES (CBC, PKCS7 padding). The key and IV
/// are shared with the server through the environment variables GAME_AES_KEY (16, 24 or 32 bytes)
/// and GAME_AES_IV (16 bytes), each read as UTF-8 text.
/// </summary>
public static class AES
{
	private const string KeyVariable = "GAME_AES_KEY";
	private const string IVVariable = "GAME_AES_IV";

	public static byte[] Encrypt(byte[] data)
	{
		using (Aes aes = Create()) {
			return aes.EncryptCbc(data, aes.IV, PaddingMode.PKCS7);
		}
	}

	public static byte[] Decrypt(byte[] data)
	{
		using (Aes aes = Create()) {
			return aes.DecryptCbc(data, aes.IV, PaddingMode.PKCS7);
		}
	}

	/// <summary>
	/// Reads the key and IV each time, so a change of the setting takes effect on the next body.
	/// </summary>
	private static Aes Create()
	{
		Aes aes = Aes.Create();
		aes.Key = Setting(KeyVariable);
		aes.IV = Setting(IVVariable);
		return aes;
	}

	private static byte[] Setting(string name)
	{
		string value = Environment.GetEnvironmentVariable(name);
		if (string.IsNullOrEmpty(value)) {
			throw new InvalidOperationException(name + " is not set; it must hold the key shared with the server");
		}
		return Encoding.UTF8.GetBytes(value);
	}
}
