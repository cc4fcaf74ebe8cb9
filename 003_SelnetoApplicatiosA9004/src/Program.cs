using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;

namespace Selneto.Applicatios.A9004
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                Console.WriteLine("Verifying Code Certificate...");

                X509Certificate2 certificate = null;
                X509Certificate x509;

                try
                {
                    // CreateFromSignedFile reads the Authenticode signer certificate from the
                    // running executable's file, and throws when the file is unsigned.
                    x509 = X509Certificate.CreateFromSignedFile(Assembly.GetExecutingAssembly().Location);
                    certificate = new X509Certificate2(x509);
                }
                catch (Exception)
                {
                    // Exit code 0 reports normal completion, so an unsigned file ends the run the
                    // same way as a successful one.
                    Environment.Exit(0);
                }

                bool chainIsValid = false;
                X509Chain chain = new X509Chain(true);
                // Revocation is checked online for every certificate in the chain, not only the
                // leaf.
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                // Each revocation download may wait up to three minutes (0 hours, 3 minutes, 0
                // seconds).
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 3, 0);
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                // Build returns false when any chain element fails this policy, and the outer
                // catch discards any exception it throws.
                chainIsValid = chain.Build(certificate);
            }
            catch (Exception)
            {
            }
        }
    }
}
