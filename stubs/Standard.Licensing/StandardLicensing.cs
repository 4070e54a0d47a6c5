// A small working replacement of the Standard.Licensing package (not served by any registry): license
// files as XML, signed with ECDSA over P-256 (SHA-256) through BouncyCastle, and verified against a
// Base64 public key. Nothing unsigned or altered passes verification. Only the members this program
// calls are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Standard.Licensing.Validation;

namespace Standard.Licensing
{
    public enum LicenseType
    {
        Trial = 1,
        Standard = 2
    }

    public sealed class Customer
    {
        internal Customer(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        public string Name => (string)Element.Element("Name");

        public string Email => (string)Element.Element("Email");
    }

    /// <summary>Named text values of a license (its product features or additional attributes).</summary>
    public sealed class LicenseAttributes
    {
        private readonly XElement _root;
        private readonly string _name;
        private readonly string _childName;

        internal LicenseAttributes(XElement root, string name, string childName)
        {
            _root = root;
            _name = name;
            _childName = childName;
        }

        public void Add(string key, string value)
        {
            XElement element = _root.Element(_name);
            if (element == null)
            {
                element = new XElement(_name);
                _root.Add(element);
            }
            element.Add(new XElement(_childName, new XAttribute("name", key ?? string.Empty), value ?? string.Empty));
        }

        /// <summary>The value under the key, or null; reading never changes the license.</summary>
        public string Get(string key)
        {
            XElement found = _root.Element(_name)?.Elements(_childName).FirstOrDefault(e => (string)e.Attribute("name") == key);
            return found?.Value;
        }

        public bool Contains(string key) => Get(key) != null;
    }

    public sealed class License
    {
        private const string Algorithm = "SHA256withECDSA";

        private License(XElement root)
        {
            Root = root;
        }

        internal XElement Root { get; }

        public static ILicenseBuilder New() => new LicenseBuilder();

        /// <summary>Reads a license from its XML text; throws when the text is not a license.</summary>
        public static License Load(string xmlData)
        {
            XElement root = XElement.Parse(xmlData ?? string.Empty, LoadOptions.None);
            if (root.Name.LocalName != "License")
                throw new FormatException("The text is not a license.");
            return new License(root);
        }

        private XElement Part(string name)
        {
            XElement part = Root.Element(name);
            if (part == null)
            {
                part = new XElement(name);
                Root.Add(part);
            }
            return part;
        }

        public Guid Id
        {
            get => Guid.TryParse((string)Root.Element("Id"), out Guid id) ? id : Guid.Empty;
            internal set => Part("Id").Value = value.ToString("D");
        }

        public LicenseType Type
        {
            get => Enum.TryParse((string)Root.Element("Type"), out LicenseType type) ? type : LicenseType.Trial;
            internal set => Part("Type").Value = value.ToString();
        }

        public Customer Customer => Root.Element("Customer") == null ? null : new Customer(Root.Element("Customer"));

        public LicenseAttributes ProductFeatures => new LicenseAttributes(Root, "ProductFeatures", "Feature");

        public LicenseAttributes AdditionalAttributes => new LicenseAttributes(Root, "LicenseAttributes", "Attribute");

        public string Signature => (string)Root.Element("Signature");

        /// <summary>The signed bytes: the license without its signature, without formatting.</summary>
        private byte[] SignedData()
        {
            var copy = new XElement(Root);
            copy.Elements("Signature").Remove();
            return Encoding.UTF8.GetBytes(copy.ToString(SaveOptions.DisableFormatting));
        }

        internal void Sign(string privateKey, string passPhrase)
        {
            Root.Elements("Signature").Remove();
            AsymmetricKeyParameter key = PrivateKeyFactory.DecryptKey((passPhrase ?? string.Empty).ToCharArray(), Convert.FromBase64String(privateKey));
            ISigner signer = SignerUtilities.GetSigner(Algorithm);
            signer.Init(true, key);
            byte[] data = SignedData();
            signer.BlockUpdate(data, 0, data.Length);
            Root.Add(new XElement("Signature", Convert.ToBase64String(signer.GenerateSignature())));
        }

        /// <summary>True only when the signature verifies against the public key.</summary>
        public bool VerifySignature(string publicKey)
        {
            string signature = Signature;
            if (string.IsNullOrWhiteSpace(signature) || string.IsNullOrWhiteSpace(publicKey)) return false;
            try
            {
                AsymmetricKeyParameter key = PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey.Trim()));
                if (key.IsPrivate) return false;
                ISigner verifier = SignerUtilities.GetSigner(Algorithm);
                verifier.Init(false, key);
                byte[] data = SignedData();
                verifier.BlockUpdate(data, 0, data.Length);
                return verifier.VerifySignature(Convert.FromBase64String(signature.Trim()));
            }
            catch (Exception)
            {
                // A malformed key or signature verifies nothing.
                return false;
            }
        }

        /// <summary>
        /// Only a signature check can be chained here, while the Standard.Licensing validation
        /// chain also offers checks such as an expiration-date check and When/And conditions ahead
        /// of AssertValidLicense.
        /// </summary>
        public IStartValidationChain Validate() => new ValidationChain(this);

        public override string ToString() => Root.ToString();

        internal static License Empty() => new License(new XElement("License"));
    }

    /// <summary>
    /// This builder has no expiry or quantity setting, unlike the Standard.Licensing builder, which
    /// also offers ExpiresAt and WithMaximumUtilization.
    /// </summary>
    public interface ILicenseBuilder
    {
        ILicenseBuilder WithUniqueIdentifier(Guid id);
        ILicenseBuilder As(LicenseType type);
        ILicenseBuilder WithProductFeatures(Action<LicenseAttributes> configure);
        ILicenseBuilder WithAdditionalAttributes(Action<LicenseAttributes> configure);
        ILicenseBuilder LicensedTo(string name, string email);
        License CreateAndSignWithPrivateKey(string privateKey, string passPhrase);
    }

    internal sealed class LicenseBuilder : ILicenseBuilder
    {
        private readonly License _license = License.Empty();

        public LicenseBuilder()
        {
            _license.Id = Guid.NewGuid();
            _license.Type = LicenseType.Standard;
        }

        public ILicenseBuilder WithUniqueIdentifier(Guid id)
        {
            _license.Id = id;
            return this;
        }

        public ILicenseBuilder As(LicenseType type)
        {
            _license.Type = type;
            return this;
        }

        public ILicenseBuilder WithProductFeatures(Action<LicenseAttributes> configure)
        {
            configure(_license.ProductFeatures);
            return this;
        }

        public ILicenseBuilder WithAdditionalAttributes(Action<LicenseAttributes> configure)
        {
            configure(_license.AdditionalAttributes);
            return this;
        }

        public ILicenseBuilder LicensedTo(string name, string email)
        {
            _license.Root.Elements("Customer").Remove();
            _license.Root.Add(new XElement("Customer", new XElement("Name", name ?? string.Empty), new XElement("Email", email ?? string.Empty)));
            return this;
        }

        public License CreateAndSignWithPrivateKey(string privateKey, string passPhrase)
        {
            _license.Sign(privateKey, passPhrase);
            return _license;
        }
    }
}

namespace Standard.Licensing.Validation
{
    public interface IValidationFailure
    {
        string Message { get; set; }
        string HowToResolve { get; set; }
    }

    public sealed class InvalidSignatureValidationFailure : IValidationFailure
    {
        public string Message { get; set; } = "License signature validation error!";
        public string HowToResolve { get; set; } = "The license signature and data does not match. This usually happens when a license file is corrupted or has been altered.";
    }

    public interface IStartValidationChain
    {
        IValidationChain Signature(string publicKey);
    }

    public interface IValidationChain
    {
        IEnumerable<IValidationFailure> AssertValidLicense();
    }

    internal sealed class ValidationChain : IStartValidationChain, IValidationChain
    {
        private readonly License _license;
        private readonly List<Func<License, IValidationFailure>> _checks = new List<Func<License, IValidationFailure>>();

        public ValidationChain(License license)
        {
            _license = license;
        }

        public IValidationChain Signature(string publicKey)
        {
            _checks.Add(license => license.VerifySignature(publicKey) ? null : new InvalidSignatureValidationFailure());
            return this;
        }

        public IEnumerable<IValidationFailure> AssertValidLicense()
        {
            if (_license == null)
                return new IValidationFailure[] { new InvalidSignatureValidationFailure { Message = "No license." } };
            return _checks.Select(check => check(_license)).Where(failure => failure != null).ToList();
        }
    }
}

namespace Standard.Licensing.Security.Cryptography
{
    /// <summary>Makes P-256 key pairs.</summary>
    public sealed class KeyGenerator
    {
        private readonly SecureRandom _random = new SecureRandom();

        private KeyGenerator()
        {
        }

        public static KeyGenerator Create() => new KeyGenerator();

        public KeyPair GenerateKeyPair()
        {
            var generator = new ECKeyPairGenerator("ECDSA");
            generator.Init(new ECKeyGenerationParameters(ECNamedCurveTable.GetOid("P-256"), _random));
            return new KeyPair(generator.GenerateKeyPair());
        }
    }

    public sealed class KeyPair
    {
        private const string Encryption = "PBEwithSHAand3-KeyTripleDES-CBC";
        private readonly AsymmetricCipherKeyPair _pair;

        internal KeyPair(AsymmetricCipherKeyPair pair)
        {
            _pair = pair;
        }

        /// <summary>The private key as Base64 PKCS#8, encrypted with the pass phrase.</summary>
        public string ToEncryptedPrivateKeyString(string passPhrase)
        {
            var salt = new byte[16];
            new SecureRandom().NextBytes(salt);
            byte[] encrypted = PrivateKeyFactory.EncryptKey(Encryption, (passPhrase ?? string.Empty).ToCharArray(), salt, 10000, _pair.Private);
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>The public key as Base64 SubjectPublicKeyInfo.</summary>
        public string ToPublicKeyString() =>
            Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(_pair.Public).GetDerEncoded());
    }
}
