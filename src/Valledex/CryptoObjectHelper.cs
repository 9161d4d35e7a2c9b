using Android.Security.Keystore;
using AndroidX.Core.Hardware.Fingerprint;
using Java.Security;
using Javax.Crypto;

namespace Valledex
{
    /// <summary>
    /// Builds the CryptoObject that ties a fingerprint scan to an AES key kept in the AndroidKeyStore;
    /// the key is made on first use and can only be used once a finger has been recognized.
    /// </summary>
    public class CryptoObjectHelper
    {
        static readonly string KEY_NAME = "com.syrotro.valledex.fingerprint_key";
        static readonly string KEYSTORE_NAME = "AndroidKeyStore";
        static readonly string TRANSFORMATION = KeyProperties.KeyAlgorithmAes + "/" + KeyProperties.BlockModeCbc + "/" + KeyProperties.EncryptionPaddingPkcs7;

        readonly KeyStore keystore;

        public CryptoObjectHelper()
        {
            keystore = KeyStore.GetInstance(KEYSTORE_NAME);
            keystore.Load(null);
        }

        public FingerprintManagerCompat.CryptoObject BuildCryptoObject()
        {
            Cipher cipher = Cipher.GetInstance(TRANSFORMATION);
            cipher.Init(CipherMode.EncryptMode, GetKey());
            return new FingerprintManagerCompat.CryptoObject(cipher);
        }

        private IKey GetKey()
        {
            if (!keystore.IsKeyEntry(KEY_NAME))
            {
                KeyGenerator keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, KEYSTORE_NAME);
                keyGenerator.Init(new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                    .SetBlockModes(KeyProperties.BlockModeCbc)
                    .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
                    .SetUserAuthenticationRequired(true)
                    .Build());
                keyGenerator.GenerateKey();
            }
            return keystore.GetKey(KEY_NAME, null);
        }
    }
}
