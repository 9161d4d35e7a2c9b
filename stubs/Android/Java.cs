// Stand-in for the Java bindings that the app calls (Java.Lang, Java.Interop, Java.IO, Java.Security,
// Javax.Crypto): called members only. The Cipher really encrypts, with .NET's AES, and the keys live in
// the stand-in device's AndroidKeyStore.
using System.Security.Cryptography;
using StandIn;

namespace Java.Lang
{
    public class Object
    {
    }

    public interface ICharSequence
    {
    }

    public class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) => this.value = value;

        public override string ToString() => value;
    }
}

namespace Java.Interop
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class ExportAttribute : System.Attribute
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = path;

        public string Path { get; }
    }
}

namespace Java.Security
{
    public interface IKey
    {
    }

    public class KeyStore
    {
        public static KeyStore GetInstance(string type) => new KeyStore();

        public void Load(object param)
        {
        }

        public bool IsKeyEntry(string alias) => Device.Current.Keys.ContainsKey(alias);

        /// <summary>
        /// An alias with no key throws KeyNotFoundException in this stub, unlike Java's KeyStore,
        /// whose getKey gives null.
        /// </summary>
        public IKey GetKey(string alias, char[] password) => Device.Current.Keys[alias];
    }
}

namespace Javax.Crypto
{
    using Java.Security;

    public class SecretKey : IKey
    {
        internal byte[] Bytes = RandomNumberGenerator.GetBytes(32);
    }

    public class KeyGenerator
    {
        string alias;

        public static KeyGenerator GetInstance(string algorithm, string provider) => new KeyGenerator();

        public void Init(Android.Security.Keystore.KeyGenParameterSpec spec) => alias = spec.Alias;

        public void GenerateKey() => Device.Current.Keys[alias] = new SecretKey();
    }

    public enum CipherMode
    {
        EncryptMode = 1,
    }

    public class Cipher
    {
        Aes aes;

        public static Cipher GetInstance(string transformation) => new Cipher();

        /// <summary>
        /// Mode and transformation are ignored: this stub only encrypts, with AES-CBC, unlike
        /// Java's Cipher, which follows both.
        /// </summary>
        public void Init(CipherMode mode, IKey key)
        {
            aes = Aes.Create();
            aes.Key = ((SecretKey)key).Bytes;
        }

        public byte[] DoFinal(byte[] input) => aes.EncryptCbc(input, aes.IV);
    }

    public class BadPaddingException : System.Exception
    {
    }

    public class IllegalBlockSizeException : System.Exception
    {
    }
}
