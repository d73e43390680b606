using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// An 'application/x-data' body must be readable by the server with nothing but the shared
// settings GAME_AES_KEY and GAME_AES_IV and standard AES-CBC with PKCS7 padding, and the reverse.
public class AesSettingsTests
{
	[Fact]
	public void BodyEncryptedWithTheSharedSettingsIsStandardAesCbc()
	{
		const string key = "0123456789abcdef0123456789abcdef";
		const string iv = "fedcba9876543210";
		Environment.SetEnvironmentVariable("GAME_AES_KEY", key);
		Environment.SetEnvironmentVariable("GAME_AES_IV", iv);
		byte[] body = Encoding.UTF8.GetBytes("{\"data\":{\"nickname\":\"テスト\"}}");

		byte[] sent = AES.Encrypt(body);

		using (Aes server = Aes.Create()) {
			server.Key = Encoding.UTF8.GetBytes(key);
			byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
			Assert.Equal(body, server.DecryptCbc(sent, ivBytes, PaddingMode.PKCS7));
			Assert.Equal(body, AES.Decrypt(server.EncryptCbc(body, ivBytes, PaddingMode.PKCS7)));
		}
	}
}
