using System;
using System.Security.Cryptography;
using System.Text;

namespace ApexPlanner.PlannerLicense
{
    public static class LicenseFactory
    {
        /// <summary>
        /// Public half of the key that signs planner licences.
        /// </summary>
        private const string PublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAqKFfZPuES9n8Tzt0q+YhU2GaImomjpU513+Y2NxjtGpu1Fez4UEEHHo1LUWb35gy8hr3qj3jCYLLIcmcj1lwgo0yJ0rRjll5QEW3ohAqbIsh2aZ+Avz2hCqzpcwWvBSt6zre9iPm7LPCkJlQOUrV/mHrxhVLavBatqkNj/9pyCN0WnObArPgUTw8/hczowReZHU8POIsRJ6Be2ovEsDPcAO1yqQNhTtllwt3uGjoPBozqx2jdsGDySftIuBfaNwWtNk1m2Sr7PZdqO5mFVhba85dUzvpg2si8awbsE56yGuIOGZEq4Vul4gmfKEWqZJ4EQ+K4VnJCyqkSceb9AViqwIDAQAB";

        /// <summary>
        /// True only when the key is the Base64 RSA-SHA256 signature of the licence fields and the
        /// organization id; a key that is no Base64 is not valid.
        /// </summary>
        public static bool IsValid(License license, string key)
        {
            byte[] signature;
            try
            {
                signature = Convert.FromBase64String(key);
            }
            catch (FormatException)
            {
                return false;
            }

            var data = string.Join("|", (int)license.Type, license.CompanyName, license.OrganizationId, license.NumberOfUsers,
                license.ActivationDate, license.ExpirationDate, license.EndOfManteinanceDate);

            using (var rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(PublicKey), out _);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(data), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
